/*
 * Builds the shop unlock tree from XML in Awake and flattens every node, at any depth, into one
 * map keyed by id. Top-level Item elements become root ShopItemNodes that construct their own
 * subtrees, and AddToMap then walks each subtree. The map is served through the GetShopItemNode
 * query and read by ShopItemTreeMediator, which dispatches the root nodes that have no Parent.
 */
using System.Collections.Generic;

using UnityEngine;
using Velrivex.Xml;
using Common.Utils;
using Common.Query;

public class ShopItemTree : strange.extensions.mediation.impl.View {

	private const string ITEM_TAG = "Item";

	[SerializeField]
	private TextAsset xmlFile;

	private Dictionary<string, Game.ShopItemNode> nodesMap;
	
	void Awake() {
		Assertion.AssertNotNull(this.xmlFile);
		this.nodesMap = new Dictionary<string, Game.ShopItemNode>();
		Parse();

		QuerySystem.RegisterResolver("GetShopItemNode", delegate(IQueryRequest request, IMutableQueryResult result) {
			string shopItemId = request.GetParameter<string>("ShopItemId");
			result.Set(Get(shopItemId));
		});
	}

	private void Parse() {
		AgXmlReader xmlReader = new AgXmlReader();
		AgXmlNode root = xmlReader.Read(this.xmlFile.text);
		AgXmlNode parsedShopItemTree = root.FindFirstNodeInChildren("ShopItemTree");
		int numNodes = parsedShopItemTree.Children.Count;
		for(int i = 0; i < numNodes; i++) {
			AgXmlNode childNode = parsedShopItemTree.Children[i];
			if(ITEM_TAG.Equals(childNode.TagName)) {
				Game.ShopItemNode itemNode = new Game.ShopItemNode(childNode);
				AddToMap(itemNode);
			}
		}
	}

	private void AddToMap(Game.ShopItemNode itemNode) {
		// Ids must be unique across the whole tree, not only among siblings.
		Assertion.Assert(!this.nodesMap.ContainsKey(itemNode.Id));
		this.nodesMap[itemNode.Id] = itemNode;
		//Recurse children
		if(itemNode.HasChildren()) {
			IEnumerable<Game.ShopItemNode> children = itemNode.Children;
			foreach(var child in children) {
				AddToMap(child);
			}
		}
	}

	private Game.ShopItemNode Get(string shopItemId) {
		Assertion.Assert(nodesMap.ContainsKey(shopItemId));
		return nodesMap[shopItemId];
	}

	/// <summary>
	/// Returns the live dictionary, so callers see and can change the tree's contents.
	/// </summary>
	public Dictionary<string, Game.ShopItemNode> NodesMap {
		get {
			return nodesMap;
		}
	}

}
