/*
 * Loads every "Item" element found under the first "Root" node of an XML TextAsset into a map
 * keyed by item id. It is read once in the constructor and queried with GetItemData.
 */
using System;
using System.Collections.Generic;
using Velrivex.Xml;
using UnityEngine;

namespace Game
{
    public class NonConsumableItemDataPool
    {
        private const string ROOT = "Root";
        private const string ITEM = "Item";

        private Dictionary<string, NonConsumableItemData> itemMap;

        public NonConsumableItemDataPool(TextAsset xmlFile)
        {
            itemMap = new Dictionary<string, NonConsumableItemData>();

            AgXmlReader reader = new AgXmlReader();
            AgXmlNode root = reader.Read(xmlFile.text).FindFirstNodeInChildren(ROOT);

            for (int i = 0; i < root.Children.Count; ++i)
            {
                AgXmlNode xmlNode = root.Children[i];
                if (ITEM.Equals(xmlNode.TagName))
                {
                    NonConsumableItemData itemData = new NonConsumableItemData(xmlNode);
                    // If two items share an id, the later one replaces the earlier one.
                    itemMap[itemData.Id] = itemData;
                }
            }
        }

        public NonConsumableItemData GetItemData(string id)
        {
            // Looking up an unknown id fails this assertion before the dictionary is indexed.
            Assertion.Assert(itemMap.ContainsKey(id));
            return itemMap[id];
        }
    }
}
