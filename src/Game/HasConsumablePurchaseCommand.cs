/*
 * Sets the result to whether profile 0 has any consumable purchase row, honored or not.
 */
using Velnotra;

namespace Game
{
	public class HasConsumablePurchaseCommand : DatabaseCommand
	{
		private const string SQL = "SELECT 1 FROM consumable_purchase WHERE profile_id=0";
		
		[Inject]
		public ResultWrapper<bool> result { set; get; }
		
		protected override void Execute (Velnotra.Connection conn)
		{
			this.result.Value = VelnotraUtils.Exists(conn, SQL);
		}
	}
}
