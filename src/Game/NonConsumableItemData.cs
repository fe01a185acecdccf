/*
 * Builds per-level property tables for one item from an XML "Item" node. The "id" attribute is
 * required. Each "Level" child, in document order, becomes one dictionary of "Property" key/value
 * pairs, and getters look values up by a 1-based level number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Velrivex.Xml;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Game
{
    public class NonConsumableItemData
    {
        private const string LEVEL = "Level";
        private const string PROPERTY = "Property";

        private const string ID = "id";
        private const string KEY = "key";
        private const string VALUE = "value";

        private string id;
        /// <summary>
        /// Index 0 holds level 1. Values are kept as ObscuredString.
        /// </summary>
        private List<Dictionary<string, ObscuredString>> levelProperties;

        public NonConsumableItemData(AgXmlNode itemNode)
        {
            id = itemNode.GetAttribute(ID);
            Assertion.AssertNotEmpty(id);

            levelProperties = new List<Dictionary<string, ObscuredString>>();
            for (int i = 0; i < itemNode.Children.Count; ++i)
            {
                AgXmlNode child = itemNode.Children[i];
                // Children with any other tag are ignored and do not take up a level slot.
                if (child.TagName.Equals(LEVEL))
                {
                    levelProperties.Add(ParseLevel(child));
                }
            }
        }

        private Dictionary<string, ObscuredString> ParseLevel(AgXmlNode levelNode)
        {
            Dictionary<string, ObscuredString> properties = new Dictionary<string, ObscuredString>();

            for (int i = 0; i < levelNode.Children.Count; ++i)
            {
                AgXmlNode child = levelNode.Children[i];
                if (child.TagName.Equals(PROPERTY))
                {
                    // If a key appears twice in one level, the later value replaces the earlier
                    // one.
                    properties[child.GetAttribute(KEY)] = child.GetAttribute(VALUE);
                }
            }

            return properties;
        }

        public string GetProperty(int level, string key)
        {
            // Levels are 1-based. With three Level nodes, GetProperty(3, key) reads index 2, while
            // level 0 or level 4 fails the assertion.
            int index = level - 1;
            Assertion.Assert(0 <= index && index < levelProperties.Count);
            Assertion.Assert(levelProperties[index].ContainsKey(key));

            return levelProperties[index][key];
        }

        public int GetPropertyAsInt(int level, string key)
        {
            // Parse throws on text that is not a number; floats are read with a dot, whatever the
            // device's culture.
            return Int32.Parse(GetProperty(level, key));
        }

        /// <summary>
        /// Uses the same level lookup as GetProperty. For example, a value of "0.75" at level 2 is
        /// read from the second Level node and returns 0.75f.
        /// </summary>
        public float GetPropertyAsFloat(int level, string key)
        {
            return Single.Parse(GetProperty(level, key), CultureInfo.InvariantCulture);
        }

        public string Id
        {
            get { return id; }
        }
    }
}
