/*
 * Parses the shop item XML once in Awake into a map from item id to ShopItemData. Lookups are
 * offered both directly and through the GetShopItemData query. Only direct Item children of the
 * first ShopItems element are read.
 */
using System.Collections.Generic;

using UnityEngine;

using Game;
using Velrivex.Xml;
using Common.Utils;
using Common.Query;

public class ShopItemDataManager : MonoBehaviour {

	[SerializeField]
	private TextAsset shopItemXml;

	private Dictionary<string, ShopItemData> shopItemMap;
	
	void Awake() {
		Assertion.AssertNotNull(shopItemXml);

		this.shopItemMap = new Dictionary<string, ShopItemData>();
		Parse();

		QuerySystem.RegisterResolver("GetShopItemData", delegate(IQueryRequest request, IMutableQueryResult result) {
			string shopItemId = request.GetParameter<string>("ShopItemId");
			result.Set(GetShopItemData(shopItemId));
		});
	}

	private void Parse() {
		AgXmlReader xmlReader = new AgXmlReader();
		AgXmlNode root = xmlReader.Read(this.shopItemXml.text);
		AgXmlNode shopItemXmlRoot = root.FindFirstNodeInChildren("ShopItems");
		IList<AgXmlNode> itemNodes = shopItemXmlRoot.Children;
		int numShopItemNodes = itemNodes.Count;
		for(int i = 0; i < numShopItemNodes; i++) {
			AgXmlNode shopItemNode = itemNodes[i];
			if(shopItemNode.TagName.Equals("Item")) {
				string itemId = shopItemNode.GetAttribute("id");
				
				// A repeated id overwrites the earlier entry instead of failing.
				this.shopItemMap[itemId] = new ShopItemData(shopItemNode);
			}
		}
		//Dispose the data
		this.shopItemXml = null;
	}

	public ShopItemData GetShopItemData(string itemId) {
		// An unknown id throws KeyNotFoundException from the dictionary indexer.
		return this.shopItemMap[itemId];
	}

}
