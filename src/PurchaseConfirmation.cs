using UnityEngine;
using Common.Notification;
using Game.Input;

/// <summary>
/// Modal confirmation panel: it holds at most one pending item and pushes its own input layer while
/// open.
/// </summary>
public class PurchaseConfirmation : MonoBehaviour, NotificationHandler
{
    [SerializeField]
    private string inputLayerName;
    
    [SerializeField]
    private tk2dTextMesh descriptionLabel;
    
    [SerializeField]
    private tk2dTextMesh priceLabel;
    
    private ShopItemController itemController;
    
    private void Awake()
    {
        Assertion.AssertNotNull(this.inputLayerName);
        Assertion.AssertNotNull(this.descriptionLabel);
        Assertion.AssertNotNull(this.priceLabel);
        
        // Starts hidden so the panel only appears after a RequestOpenPurchaseConfirmation.
        this.Hide();
        
        NotificationSystem.GetInstance().AddHandler(this);
    }
    
    private void OnDestroy()
    {
        NotificationSystem.GetInstance().RemoveHandler(this);
    }
    
    public string GetNotificationHandlerId()
    {
        return "PurchaseConfirmation";
    }
    
    public void HandleNotification(Notification notification)
    {
        switch(notification.GetId())
        {
        // Each close path runs Close, then the outcome notification, and only then clears
        // itemController, because both steps read it.
        case "RequestOpenPurchaseConfirmation":
            this.Open(notification);
            break;
        case "RequestClosePurchaseConfirmation":
            this.Close();
            // The decline notification needs the item controller, so it must run before the reset
            // below.
            this.NotifyDeclinedPurchase();
            this.itemController = null;
            break;
        case "RequestConfirmPurchase":
            this.Close();
            this.ConfirmPurchase();
            this.itemController = null;
            break;
        }
    }
    
    private void NotifyDeclinedPurchase()
    {
        NotificationInstance notification = NotificationSystem.GetInstance().Begin("DeclinedPurchase");
        Assertion.AssertNotNull(this.itemController);
        notification.AddParameter("ShopItemController", this.itemController);
        NotificationSystem.GetInstance().Post(notification);
    }
    
    private void Hide()
    {
        this.gameObject.SetActive(false);
    }
    
    private void Open(Notification notification)
    {
        // Set this active.
        this.gameObject.SetActive(true);
        
        // Push the input layer.
        InputLayerSystem.GetInstance().Push(this.inputLayerName);
        
        // Save the shop item.
        Assertion.Assert(this.itemController == null);
        // Open asserts no item is pending, so a second open before a close or confirm breaks that
        // rule.
        this.itemController =
            notification.GetParameter<ShopItemController>("ShopItemController");
        
        // Update the description.
        this.descriptionLabel.text = this.itemController.ItemDescription;
        // maxChars is sized to the text so a long description is not cut off.
        this.descriptionLabel.maxChars = this.itemController.ItemDescription.Length;
        this.descriptionLabel.Commit();
        
        // Update the price.
        this.priceLabel.text = this.itemController.Price.ToString();
        this.priceLabel.Commit();
    }
    
    /// <summary>
    /// Pops the same layer name that Open pushed; calling it without a pending item fails the
    /// assertion.
    /// </summary>
    private void Close()
    {
        Assertion.AssertNotNull(this.itemController);
        
        // Pop the input layer.
        InputLayerSystem.GetInstance().Pop(this.inputLayerName);
        
        // Disable the game object.
        this.Hide();
    }
    
    private void ConfirmPurchase()
    {
        Assertion.AssertNotNull(this.itemController);
        
        // Send a notification to perform the purchase.
        NotificationInstance doPurchaseNotification =
            NotificationSystem.GetInstance().Begin("DoPurchase");
        // DoPurchase carries only the id, and ShopManager reloads the item data and price from it.
        doPurchaseNotification.AddParameter("ShopItemId", this.itemController.ItemId);
        NotificationSystem.GetInstance().Post(doPurchaseNotification);
        
        // Keep in mind that the itemController has been deactived by its parent,
        // so we need to send another notification to update the items state.
        NotificationInstance checkItemStateNotification =
            NotificationSystem.GetInstance().Begin("ConfirmPurchase");
        // Posted after DoPurchase so listeners see the item state after the purchase has been
        // applied.
        checkItemStateNotification.AddParameter("ShopItemController", this.itemController);
        NotificationSystem.GetInstance().Post(checkItemStateNotification);
        
        // Since we hid the itemController GameObject, any notification that it is
        // listening to gets missed. Therefore, the controller will have missed
        // important notifications, such as the purchase of another item causing
        // it to become unlocked.
        // We instead post a notification to tell this item to check it's state.
        this.itemController.PostShopItemStateChange();
    }
}
