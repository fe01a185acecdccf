/*
 * Parses the unit XML text once, at construction, into a map keyed by unit name, and then answers
 * lookups by name. Only Unit children of the Root node are read, and a later entry with the same
 * name replaces an earlier one. The raw text is dropped after parsing.
 */
using System;
using System.Collections.Generic;
using Velrivex.Xml;
using Common.Utils;

namespace Game.Unit {
  public class UnitDataPool {
    private string unitDataXmlContent;
    private Dictionary<string, UnitData> dataMap;

    public UnitDataPool(string unitDataXmlContent) {
      this.unitDataXmlContent = unitDataXmlContent;
      
      dataMap = new Dictionary<string, UnitData>();
      Parse();
    }

    private void Parse() {
      AgXmlReader reader = new AgXmlReader();
      AgXmlNode rootNode = reader.Read(unitDataXmlContent);
      AgXmlNode listNode = rootNode.FindFirstNodeInChildren("Root");
      
      foreach(AgXmlNode node in listNode.Children) {
        if(node.TagName.Equals("Unit")) {
          UnitData unitData = new UnitData(node);
          dataMap[unitData.Name] = unitData;
        }
      }

      // Parse runs only from the constructor, so the source text is released once it has been
      // read.
      unitDataXmlContent = null;
    }

    /// <summary>
    /// An unknown name fails the assertion; if execution continues, the dictionary indexer throws
    /// KeyNotFoundException.
    /// </summary>
    public UnitData GetUnitData(string name) {
      Assertion.Assert(dataMap.ContainsKey(name), "Pool can't resolve UnitData" +
                       " with specified name: " + name);
      return dataMap[name];
    }

    public System.Collections.Generic.ICollection<UnitData>
              GetUnitDataCollection() {
      // Returns the dictionary's live value collection rather than a copy.
      return dataMap.Values;
    }
  }
}
