/*
 * Tracks which building ids may be used. The ids come from the buildings config XML, where each
 * Building tag's id is first recorded as unavailable, and then the two default buildings are
 * unlocked.
 */
using System.Collections.Generic;
using Velrivex.Xml;
using Game;
using UnityEngine;

/// <summary>
/// Every building id in the config but the two unlocked by default starts unavailable. Only MarkAsAvailable turns an id on.
/// </summary>
public class BuildingAvailability : MonoBehaviour
{
    [SerializeField]
    private TextAsset buildingsConfigXml;
    public const string FIRE_MAGE_BUILDING = "FireMageBuilding";

    private Dictionary<string, bool> availabilityMap;

    private void Awake()
    {
        // The map must be filled by Parse before MarkAsAvailable, which asserts that the id is
        // already present.
        this.availabilityMap = new Dictionary<string, bool>();
        Parse();
        // These buildings are unlocked by default.
        MarkAsAvailable("SilverKnightBuilding");
        MarkAsAvailable("DarkKnightBuilding");
    }

    private void MarkAllAsAvailable()
    {
        MarkAsAvailable("SilverKnightBuilding");
        MarkAsAvailable("DarkKnightBuilding");
        MarkAsAvailable("BloodKnightBuilding");
        MarkAsAvailable(FIRE_MAGE_BUILDING);
        MarkAsAvailable("FrostMageBuilding");
        MarkAsAvailable("SparkMageBuilding");
    }

    private void Parse()
    {
        AgXmlReader reader = new AgXmlReader();
        AgXmlNode rootNode = reader.Read(this.buildingsConfigXml.text);
        AgXmlNode root = rootNode.FindFirstNodeInChildren("Root");

        root.TraverseChildren(delegate(AgXmlNode child)
        {
            if (!"Building".Equals(child.TagName))
            {
                return;
            }

            // A repeated id simply resets its entry to false.
            this.availabilityMap[child.GetAttribute("id")] = false;
        });
    }

    /// <summary>
    /// Only ids from the config are keys. For any other id, the Dictionary indexer throws
    /// KeyNotFoundException.
    /// </summary>
    public bool IsAvailable(string buildingId)
    {
        return this.availabilityMap[buildingId];
    }

    public void MarkAsAvailable(string buildingId)
    {
        Assertion.Assert(this.availabilityMap.ContainsKey(buildingId), "Can't find the specified building: " + buildingId);
        this.availabilityMap[buildingId] = true;
    }
}
