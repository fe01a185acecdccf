/*
 * Walks down the shop item tree from the given item and returns, in the result wrapper, the text
 * id of the first item found in the UNLOCKED state. A PURCHASED item moves on to one child row,
 * the first the query returns, and recurses. The result is null for an item with no child, an
 * undecryptable state or a non-numeric id. The last two cases also post PersistentDataTampered.
 */
using System;
using System.Globalization;
using Common.Notification;
using Common.Utils;
using Velnotra;

namespace Game
{
	public class GetLastUnlockedChildItemCommand : DatabaseCommand
	{
		private Record record = new Record(ShopItemTreeRd.GetInstance());
		
		[Inject]
		public string rootItemId { set; get; }
	
		[Inject]
		public ResultWrapper<string> result { set; get; }
		
		[Inject]
		public IEncryption encryption { get; set; }
		
		protected override void Execute (Connection conn)
		{
			this.result.Value = ResolveLastUnlockedChildItem(conn, this.rootItemId);
		}
		
		private string ResolveLastUnlockedChildItem(Connection conn, string itemTextId)
		{	
			QueryReader reader = conn.ExecuteQuery(string.Format("SELECT * FROM shop_item_tree WHERE text_id='{0}' AND player_id=0", 
				EscapeSql(itemTextId)));
			// Every visited text id must have a row for player 0.
			Assertion.Assert(reader.Read());
			record.ClearAll();
			record.CopyFieldValues(reader);
			reader.Close();
			
			string encryptedState = record.Get("state").GetValueAsString();
			string state = ShopItemTreeUtils.DecryptState(this.encryption, encryptedState, itemTextId);
			if (state == null) 
			{
		        NotificationSystem.GetInstance().Post("PersistentDataTampered");
				return null;
			}	
			ShopItemState currentState = ShopItemState.Convert (state);
			// A LOCKED item is asserted not to appear anywhere on the path.
			Assertion.Assert(!((object)currentState == (object)ShopItemState.LOCKED));
			if ((object)currentState == (object)ShopItemState.UNLOCKED)
			{
				return itemTextId;
			}
			
			if ((object)currentState == (object)ShopItemState.PURCHASED)
			{
				string id = record.Get("id").GetValueAsString();
				long recordId;
				if (!long.TryParse(id, NumberStyles.Integer, CultureInfo.InvariantCulture, out recordId))
				{
					NotificationSystem.GetInstance().Post("PersistentDataTampered");
					return null;
				}
				string sql = string.Format("SELECT text_id FROM shop_item_tree WHERE parent_id={0} AND player_id=0", 
					recordId.ToString(CultureInfo.InvariantCulture));
				if (VelnotraUtils.Exists(conn, sql))
				{
					// Only one child is followed. For example, a PURCHASED root with an UNLOCKED
					// child returns the child's text id.
					string childItemTextId = VelnotraUtils.RetrieveOneValue(conn, sql, true);
					return ResolveLastUnlockedChildItem(conn, childItemTextId);
				}
			}
			return null;
		}
	}
}
