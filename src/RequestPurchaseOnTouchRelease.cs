/*
 * Touch-release counterpart of the click version: it registers with the required
 * BoundedTouchProcessor and posts RequestPurchase carrying its shop item controller.
 */
using UnityEngine;
using Common.Notification;

[RequireComponent(typeof(BoundedTouchProcessor))]
public class RequestPurchaseOnTouchRelease : MonoBehaviour
{
    [SerializeField]
    private ShopItemController itemController;
    
    private NotificationSystem notifSystem;
    
    private void Awake()
    {
        Assertion.AssertNotNull(this.itemController);
        
        this.notifSystem = NotificationSystem.GetInstance();
        
        BoundedTouchProcessor processor = this.GetComponent<BoundedTouchProcessor>();
        // Registered after notifSystem is cached, because RequestPurchase uses that field on every
        // release.
        processor.AddTouchReleasedInsideAction(RequestPurchase);
    }

    /// <summary>
    /// Public, so other code can trigger the same purchase request directly.
    /// </summary>
    public void RequestPurchase()
        {
            NotificationInstance notification = this.notifSystem.Begin("RequestPurchase");
            notification.AddParameter("ShopItemController", this.itemController);
            this.notifSystem.Post(notification);
        }
}
