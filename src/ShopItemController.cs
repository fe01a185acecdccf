using UnityEngine;
using System.Collections;
using Common.Query;
using Game;

/// <summary>
/// Binds one shop item id to its data and node and pushes the node state to its actions.
/// </summary>
public class ShopItemController : MonoBehaviour
{
    [SerializeField]
    private string itemId;
    
    [SerializeField]
    private tk2dTextMesh priceLabel;
    
    [SerializeField]
    private ShopItemStateAction[] actions;

    private ShopItemData itemData;

    private ShopItemNode itemNode;

    private void Awake()
    {
        Assertion.AssertNotEmpty(this.itemId);

        // Initialize.
        this.Init();
    }

    /// <summary>
    /// Also runs again from ChangeItem, so everything here must tolerate being repeated for a new
    /// id.
    /// </summary>
    private void Init()
    {
        // Retrieve the item data.
        IQueryRequest itemDataRequest = QuerySystem.Start("GetShopItemData");
        itemDataRequest.AddParameter("ShopItemId", this.itemId);
        // Query parameters are added between Start and Complete, so this order must not change.
        this.itemData = QuerySystem.Complete<ShopItemData>();

        // Set the price, if applicable.
        if (this.priceLabel != null)
        {
            this.priceLabel.text = this.itemData.Price.ToString();
            this.priceLabel.Commit();
        }

        // Retrieve the item node.
        IQueryRequest itemNodeRequest = QuerySystem.Start("GetShopItemNode");
        itemNodeRequest.AddParameter("ShopItemId", this.itemId);
        this.itemNode = QuerySystem.Complete<ShopItemNode>();
        
        // Send a delayed state update to its actions,
        // delayed since the ShopItemState notification should be received
        // *after* this objects has been activated.
        this.StartCoroutine(CheckItemState());
    }
    
    private IEnumerator CheckItemState()
    {
        // Wait until the next update loop.
        yield return null;
        
        // At this point, we assume that this object is activated.
        this.PostShopItemStateChange();
    }
    
    /// <summary>
    /// Public so that PurchaseConfirmation can refresh a controller that missed notifications while
    /// inactive.
    /// </summary>
    public void PostShopItemStateChange()
    {
        for(int i = 0; i < this.actions.Length; i++)
        {
            this.actions[i].Execute(this.itemNode.State);
        }
        foreach(ShopItemBehaviour behaviour in this.GetComponents<ShopItemBehaviour>())
        {
            behaviour.OnStateChange(this.itemNode.State);
        }
    }
    
    private void OnEnable()
    {
        // Re-syncs the actions whenever the object is re-activated, because state changes are
        // missed while it is inactive.
        this.PostShopItemStateChange();
    }
    
    public string ItemId
    {
        get
        {
            return this.itemId;
        }
    }

    public string ItemDescription
    {
        get
        {
            return this.itemData.Description;
        }
    }

    public int Price
    {
        get
        {
            return this.itemData.Price;
        }
    }

    public void ChangeItem(string itemId)
    {
        this.itemId = itemId;
        this.Init();
    }
}
