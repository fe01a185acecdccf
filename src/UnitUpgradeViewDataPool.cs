/*
 * Indexes serialized upgrade view data by shop item id for lookup.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitUpgradeViewDataPool : MonoBehaviour
{
    [SerializeField]
    private Game.UnitUpgradeViewData[] dataList;
    
    private Dictionary<string, Game.UnitUpgradeViewData> dataMap;
    
    private void Awake()
    {
        Assertion.Assert(dataList.Length > 0);
        
        this.dataMap = new Dictionary<string, Game.UnitUpgradeViewData>();
        for (int i = 0; i < this.dataList.Length; i += 1)
        {
            Game.UnitUpgradeViewData data = this.dataList[i];
            // Indexer assignment, so a repeated ShopItemId keeps the later entry instead of
            // throwing.
            this.dataMap[data.ShopItemId] = data;
        }
    }
    
    public Game.UnitUpgradeViewData Get(string shopItemId)
    {
        // Callers must pass an id that appears in dataList.
        Assertion.Assert(this.dataMap.ContainsKey(shopItemId));
        
        return this.dataMap[shopItemId];
    }
}
