/*
 * Posts a RequestPurchase notification for its shop item controller whenever the attached tk2d
 * button is clicked.
 */
using UnityEngine;
using Common.Notification;

public class RequestPurchaseOnClick : MonoBehaviour
{
    [SerializeField]
    private ShopItemController itemController;
    
    private NotificationSystem notifSystem;
    
    private void Awake()
    {
        Assertion.AssertNotNull(this.itemController);
        
        // The notification system is cached once here, and OnClick uses the cached instance on
        // every click.
        this.notifSystem = NotificationSystem.GetInstance();
    }
    
    // OnClick() is called by tk2dUIItem built into tk2dButton objects
    private void OnClick()
    {
        NotificationInstance notification = this.notifSystem.Begin("RequestPurchase");
        notification.AddParameter("ShopItemController", this.itemController);
        this.notifSystem.Post(notification);
    }
}
