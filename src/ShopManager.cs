/*
 * Runs the purchase flow on notifications: a RequestPurchase is checked against soft currency and
 * routed either to the confirmation prompt or to the not-enough-currency prompt, and a DoPurchase
 * applies the item's effect, withdraws its price, marks its node purchased and dispatches two
 * injected signals. It is registered as a handler from Awake until OnDestroy.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using Common.Notification;
using Common.Query;
using CodeStage.AntiCheat.ObscuredTypes;
using Game;

public class ShopManager : View, NotificationHandler
{
    private void Awake()
    {
        NotificationSystem.GetInstance().AddHandler(this);
    }
    
    private void OnDestroy()
    {
        NotificationSystem.GetInstance().RemoveHandler(this);
    }
    
    public string GetNotificationHandlerId()
    {
        return "ShopManager";
    }
    
    /// <summary>
    /// Any other notification id is ignored.
    /// </summary>
    public void HandleNotification(Notification notification)
    {
        switch(notification.GetId())
        {
        case "RequestPurchase":
            this.TryPurchase(notification);
            break;
        case "DoPurchase":
            this.DoPurchase(notification);
            break;
        }
    }
    
    private void TryPurchase(Notification notification)
    {
        ShopItemController controller = notification.GetParameter<ShopItemController>("ShopItemController");
        IQueryRequest canAffordRequest = QuerySystem.Start("CanAffordWithSoftCurrency");
        // Only the controller's price is sent; deciding whether it is affordable is left to the
        // query's handler.
        canAffordRequest.AddParameter("SoftCurrencyPrice", controller.Price);
        bool canAfford = QuerySystem.Complete<bool>();

        if(canAfford)
        {
            NotificationInstance notifInstance = NotificationSystem.GetInstance().Begin("RequestOpenPurchaseConfirmation");
            notifInstance.AddParameter("ShopItemController", controller);
            NotificationSystem.GetInstance().Post(notifInstance);
        }
        else
        {
            NotificationInstance notifInstance = NotificationSystem.GetInstance().Begin("OpenNotEnoughSoftCurrency");
            notifInstance.AddParameter("ShopItemController", controller);
            NotificationSystem.GetInstance().Post(notifInstance);
        }
    }
    
    private void DoPurchase(Notification notification)
    {
        // Works from the item id alone, querying item data and node again instead of using a
        // controller.
        string shopItemId = notification.GetParameter<string>("ShopItemId");

        IQueryRequest itemDataRequest = QuerySystem.Start("GetShopItemData");
        itemDataRequest.AddParameter("ShopItemId", shopItemId);
        ShopItemData itemData = QuerySystem.Complete<ShopItemData>();

        // The notification id and its parameters come from the item's own data, so each item
        // defines its effect; ShowPrompt is added on top of them.
        NotificationInstance postEffectNotification =
            NotificationSystem.GetInstance().Begin(itemData.NotifData.Id);
        itemData.NotifData.AddParameters(postEffectNotification);
        postEffectNotification.AddParameter("ShowPrompt", true);
        NotificationSystem.GetInstance().Post(postEffectNotification);
        
        // Do the actual purchase by withdrawing
        NotificationInstance subResourceNotification =
            NotificationSystem.GetInstance().Begin("WithdrawSoftCurrency");
        // The price is wrapped in an ObscuredInt before being sent as ResourceValue.
        ObscuredInt amount = itemData.Price;
        subResourceNotification.AddParameter("ResourceValue", amount);
        subResourceNotification.AddParameter("ActorDescription", "Purchased: " + shopItemId);
        NotificationSystem.GetInstance().Post(subResourceNotification);

        IQueryRequest shopItemNodeRequest = QuerySystem.Start("GetShopItemNode");
        shopItemNodeRequest.AddParameter("ShopItemId", shopItemId);
        ShopItemNode node = QuerySystem.Complete<ShopItemNode>();

        // Marks the node purchased after the effect and the withdrawal have been posted; both
        // signals are then dispatched with this same node.
        node.Purchase();

        this.purchaseShopItem.Dispatch(node);
        this.shopItemPurchased.Dispatch(node);
    }
    
    #region Signals
    
    /// <summary>
    /// Both signals are injected properties, so DoPurchase relies on injection having filled them.
    /// </summary>
    [Inject]
    public PurchaseShopItemSignal purchaseShopItem { get; set; }
    
    [Inject]
    public ShopItemPurchasedSignal shopItemPurchased { get; set; }
    
    #endregion
}
