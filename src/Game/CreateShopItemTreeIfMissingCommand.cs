/*
 * Seeds shop_item_tree from the injected node map, but only when the table is empty. Each root
 * node (one with no parent) is inserted, then its children recursively, depth first. Each child
 * looks up its parent's row id through the parent's text id. This works because CreateItemTree
 * inserts a node before recursing into its children. Each state is stored encrypted with its node
 * id.
 */
using System.Collections.Generic;
using Common.Utils;
using Velnotra;

namespace Game
{
	public class CreateShopItemTreeIfMissingCommand : DatabaseCommand
	{
		private const string YES = "Y";
		private const string NO = "N";
		
		private Record record = new Record(ShopItemTreeRd.GetInstance());
		
		[Inject]
		public Dictionary<string, ShopItemNode> nodesMap { set; get; }
		
		[Inject]
		public IEncryption encryption { get; set; }		
		
		protected override void Execute (Connection conn)
		{
			Assertion.AssertNotNull((this.nodesMap != null && this.nodesMap.Count > 0));
			// Any existing row means the tree was already seeded, so nothing is added.
			if (VelnotraUtils.GetRecordCount(conn, "shop_item_tree") > 0)
			{
				return;
			}
			foreach (ShopItemNode itemNode in this.nodesMap.Values)
			{
				if (itemNode.Parent == null)
				{
					this.CreateItemTree(conn, itemNode);
				}
			}
		}
		
		private void CreateItemTree(Connection conn, ShopItemNode itemNode)
		{
			record.ClearAll();
			record.SetValue("player_id", 0);
			
			string parentId = GetParentId(conn, itemNode);
			record.SetValue("parent_id", parentId);
			record.SetValue("text_id", itemNode.Id);
			
			string encryptedState = ShopItemTreeUtils.EncryptState(this.encryption, 
				itemNode.State.Text, itemNode.Id);
			record.SetValue("state", encryptedState);
			record.SetValue("notify_on_load", itemNode.IsNotifyOnLoad ? YES : NO);
			record.Insert(conn);
			
			if (itemNode.HasChildren())
			{
				foreach (ShopItemNode item in itemNode.Children)
				{
					this.CreateItemTree(conn, item);
				}
			}
		}
		
		private string GetParentId(Connection conn, ShopItemNode itemNode)
		{
			if (itemNode.Parent == null)
			{
				// Root nodes get a null parent_id.
				return null;
			}
			return VelnotraUtils.RetrieveOneValue(conn, 
				string.Format("SELECT id FROM shop_item_tree WHERE text_id='{0}'", 
				EscapeSql(itemNode.Parent.Id)), true);
		}
	}
}
