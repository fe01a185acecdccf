/*
 * Refreshes the displayed price on each configured tk2dUnibillPriceSetter once billing has
 * initialised. It registers as a notification handler for its lifetime and reacts only to
 * "StandardPurchasingInitialized".
 */
using Common;
using Common.Notification;
using UnityEngine;

namespace Game {
    /**
 * This controller takes care of updating the price of In App Purchases by updating a tk2dUnibillPriceSetter --which needs notification from unibill
 * to update its display. This is done automatically on an editors' side. 
 */
    public class UnibillItemsController : MonoBehaviour, NotificationHandler {
        [SerializeField]
        private tk2dUnibillPriceSetter[] priceSetters;

        /**
     * Initialization methods
     */
        private void Awake() {
            Assertion.Assert (priceSetters.Length > 0);
            // Paired with RemoveHandler in OnDestroy.
            NotificationSystem.GetInstance().AddHandler(this);
        }

        private void OnDestroy() {
            NotificationSystem.GetInstance().RemoveHandler(this);
        }

        public string GetNotificationHandlerId() {
            return "UnibillItemsController";
        }

        public void HandleNotification(Notification notification) {
            switch (notification.GetId()) {
                // Posted by UnibillController only after a successful initialisation. Until then,
                // each setter keeps whatever text it had.
                case "StandardPurchasingInitialized": {
                    for (int i = 0; i < priceSetters.Length; i++) {
                        priceSetters[i].UpdatePrice();
                    }
                    break;
                }
            }
        }
    }
}
