/*
 * Parses building definitions from XML. Each Building node gives a BuildingData with its id, name,
 * build price, unit id and an ordered list of Level children. BuildingDataPool keeps them keyed by
 * id, and the game reads per-level upgrade price and tile ranges from them.
 */
using Velrivex.Xml;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Building
{
    public class BuildingData
    {
        private string id;
        private string name;
        private int buildPrice;
        private string unit;
        private List<BuildingLevelData> levelList;

        public BuildingData(AgXmlNode buildingNode)
        {
            this.id = buildingNode.GetAttribute("id");
            this.name = buildingNode.GetAttribute("name");
            this.buildPrice = buildingNode.GetAttributeAsInt("buildPrice");
            this.unit = buildingNode.GetAttribute("unit");

            // The capacity is set to the child count as an upper bound. Only Level children are
            // kept, in document order, and other tags are ignored.
            this.levelList = new List<BuildingLevelData>(buildingNode.Children.Count);
            foreach (AgXmlNode childNode in buildingNode.Children)
            {
                if ("Level".Equals(childNode.TagName))
                {
                    BuildingLevelData levelData = new BuildingLevelData(childNode);
                    this.levelList.Add(levelData);
                }
            }
        }

        public string Id
        {
            get
            {
                return this.id;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public int BuildPrice
        {
            get
            {
                return this.buildPrice;
            }
        }

        public string Unit
        {
            get
            {
                return unit;
            }
        }

        /// <summary>
        /// Levels are 1-based: level 1 is the first Level node (index 0) and level 4 is the fourth.
        /// </summary>
        public BuildingLevelData GetLevelData(int level)
        {
            return this.levelList[level - 1];
        }
    }

    public class BuildingDataPool
    {
        private Dictionary<string, BuildingData> dataMap;

        public BuildingDataPool(string buildingXmlContent)
        {
            this.dataMap = new Dictionary<string, BuildingData>();
            Parse(buildingXmlContent);
        }

        private void Parse(string buildingXmlContent)
        {
            AgXmlReader reader = new AgXmlReader();
            AgXmlNode rootNode = reader.Read(buildingXmlContent);
            AgXmlNode root = rootNode.FindFirstNodeInChildren("Root");

            foreach (AgXmlNode childNode in root.Children)
            {
                if (childNode.TagName.Equals("Building"))
                {
                    BuildingData buildingData = new BuildingData(childNode);
                    // A later Building with the same id replaces the earlier one.
                    this.dataMap[buildingData.Id] = buildingData;
                }
            }
        }

        /// <summary>
        /// Lookup by id. An id not in the map makes the Dictionary indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public BuildingData Get(string buildingId)
        {
            BuildingData retVal = this.dataMap[buildingId];
            Assertion.AssertNotNull(retVal, "Can't find building data with id: " + buildingId);
            return retVal;
        }

        /// <summary>
        /// Linear scan over all buildings. If several share a unit id, the first in dictionary
        /// enumeration order is returned. With no match it asserts and returns null.
        /// </summary>
        public BuildingData GetByUnitId(string unitId)
        {
            Assertion.AssertNotEmpty(unitId);

            foreach (KeyValuePair<string, BuildingData> entry in this.dataMap)
            {
                if (unitId.Equals(entry.Value.Unit))
                {
                    return entry.Value;
                }
            }

            Assertion.Assert(false, "BuildingData can't be found for unit named " + unitId);
            return null;
        }
    }

    // Holds details about a specific level of a building.
    public class BuildingLevelData
    {
        /// <summary>
        /// The ranges are counts of tiles; Building multiplies them by the map's horizontal unit to
        /// get world radii.
        /// </summary>
        private readonly int upgradePrice;
        private readonly int visionRange;
        private readonly int movementRange;

        public BuildingLevelData(AgXmlNode buildingLevelNode)
        {
            this.upgradePrice = buildingLevelNode.GetAttributeAsInt("upgradePrice");
            this.visionRange = buildingLevelNode.GetAttributeAsInt("visionRange");
            this.movementRange = buildingLevelNode.GetAttributeAsInt("movementRange");
        }

        public int UpgradePrice
        {
            get
            {
                return upgradePrice;
            }
        }

        public int VisionRange
        {
            get
            {
                return visionRange;
            }
        }

        public int MovementRange
        {
            get
            {
                return movementRange;
            }
        }
    }
}
