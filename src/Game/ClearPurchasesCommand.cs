/*
 * Deletes every shop_item_tree row, for all players, in one statement.
 */
using Velnotra;

namespace Game
{
	public class ClearPurchasesCommand : DatabaseCommand
	{
		public ClearPurchasesCommand ()
		{
		}

		protected override void Execute (Connection conn)
		{
			conn.ExecuteNonQuery("DELETE FROM shop_item_tree");
		}
	}
}
