/*
 * Starts an in-app purchase when a touch is released inside the sibling BoundedTouchProcessor's
 * bounds. On that release it posts an "InAppPurchaseInitiated" notification and then asks
 * Unibiller to open the purchase flow for the serialized product id.
 */
using Common.Notification;
using UnityEngine;

namespace Game {

    [RequireComponent(typeof(BoundedTouchProcessor))]
    public class InitiatePurchaseOnBoundedTouch : MonoBehaviour {

        [SerializeField]
        private string productId;

        [SerializeField]
        private string itemSpriteId;

        private void Awake() {

            Assertion.AssertNotEmpty(productId);
            Assertion.AssertNotEmpty(itemSpriteId);

            BoundedTouchProcessor touchProcessor = GetComponent<BoundedTouchProcessor>();
            Assertion.AssertNotNull(touchProcessor);
            // A release-inside event needs a press that began inside the bounds and stayed within
            // the move threshold. A drag away from the button therefore never buys.
            touchProcessor.AddTouchReleasedInsideAction (() => {

                // show in-app purchase notification!
                NotificationInstance notification = NotificationSystem.GetInstance().Start("InAppPurchaseInitiated");
                NotificationSystem.GetInstance().Post(notification);

                // Launch purchase flow
                Unibiller.initiatePurchase(productId);
            });
        }
    }
}
