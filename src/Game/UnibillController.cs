/*
 * Connects the Unibill billing plugin to the notification system and to strange signals. Awake
 * maps each product id to its soft-currency value, registers for notifications and starts a
 * coroutine that subscribes to Unibiller's events and starts the plugin one frame later.
 * Successful initialisation posts "StandardPurchasingInitialized". A completed purchase is sent on
 * onPurchaseSignal, which the mediator relays, and also posted as
 * "StandardInAppPurchaseSuccessful". A "RequestHonorPurchase" notification goes down the same
 * posting path.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Common.Logger;
using Common.Notification;
using strange.extensions.mediation.impl;
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using strange.extensions.signal.impl;

namespace Game {

    public class UnibillController : View, NotificationHandler {

        /**
         * Publicly available signals
         */
        public Signal<ConsumablePurchaseData> onPurchaseSignal = new Signal<ConsumablePurchaseData>();
        /// <summary>
        /// Dispatched when a "ShopOpened" notification arrives.
        /// </summary>
        public Signal checkUnhonoredPurchasesSignal = new Signal();

        /**
         * MonoBehaviour properties
         */
        [SerializeField]
        private InAppItem[] products;

        /// <summary>
        /// Product id to soft-currency value, kept as ObscuredInt.
        /// </summary>
        private Dictionary<string, ObscuredInt> productMapping;

        /// <summary>
        /// One instance is reused for every purchase. A listener that keeps the reference will see
        /// its contents overwritten by the next purchase.
        /// </summary>
        private ConsumablePurchaseData purchaseData = new ConsumablePurchaseData();

        private void Awake() {

            Assertion.Assert (products.Length > 0);

            // Prepare the productId -> value mapping [localized
            // descriptions may vary according to region]
            productMapping = new Dictionary<string, ObscuredInt> ();
            for (int i = 0; i < products.Length; i++) {
                // If two items share a product id, the later entry's value wins.
                productMapping[products[i].ProductId] = products[i].SoftCurrencyValue;
            }

            // The controller has to add itself as a Notification Handler, in order to listen to unibill request purchase honorification (stuff like unlocking
            // stuff, increasing currency)
            NotificationSystem.GetInstance().AddHandler(this);

            // Initialize the plugin
            StartCoroutine(InitializeUnibill());
        }

        /**
     *  Calling Unibiller.Initialise tells unibill to setup.
     *
     *  When the plugin is ready it will send an onBillerReady event on which the state of the plugin
     *  can be queried. 
     *  
     *  Handlers are added beforehand for the various events (purchase events, initialisation
     *  events, purchase restore events).
     * 
     **/
        private IEnumerator InitializeUnibill() {

            // Needed otherwise we get into escape-velocity motion
            yield return null;

            // === Setup billing event listeners ===

            Unibiller.onBillerReady += OnInitialized;
            // All handlers are attached before Initialise is called below, so the ready callback
            // and any purchase events have a listener.
            Unibiller.onTransactionsRestored += OnTransactionsRestored;
            Unibiller.onPurchaseCancelled += OnCancelled;
            Unibiller.onPurchaseFailed += OnFailed;
            Unibiller.onPurchaseCompleteEvent += OnPurchased;

            // Launch initialization procedure
            Unibiller.Initialise();
        }

        private void OnDestroy() {
            // Mirrors the AddHandler call in Awake.
            NotificationSystem.GetInstance().RemoveHandler(this);
        }

        public string GetNotificationHandlerId() {
            return "UnibillController";
        }

        public void HandleNotification(Notification notification) {

            switch (notification.GetId()) {

                case "InAppPurchasesOpened": {
                    // The restore result reaches OnTransactionsRestored, which takes no action.
                    Unibiller.restoreTransactions();
                    break;
                }

                case "ShopOpened": {
                    checkUnhonoredPurchasesSignal.Dispatch();
                    break;
                }

                // "Receipt checking server" notified us to honor a purchase [by adding currency, or a test one]
                case "RequestHonorPurchase": {
                    // Reads the product id and receipt from the notification and re-posts them as
                    // a successful purchase.
                    RequestHonorPurchase(notification);
                    break;
                }

                case "TestPurchaseSuccess": {
                    PostTestPurchaseSuccess();
                    break;
                }
            }
        }

        private void PostTestPurchaseSuccess() {
        }

        private void RequestHonorPurchase(Notification notification) {

            string productId = notification.GetParameter<string>("ProductId");
            string receipt = notification.GetParameter<string>("Receipt");

            // The product must be in the serialized products list. The receipt is passed through
            // unchanged.
            Assertion.Assert(productMapping.ContainsKey(productId));
            // Implicit conversion from ObscuredInt to a plain int.
            int softCurrencyValue = productMapping[productId];
            PurchasableItem item = Unibiller.GetPurchasableItemById(productId);
            string localizedDescription = item.localizedDescription;

            PostHonorPurchase(productId, receipt, softCurrencyValue, localizedDescription);
        }

        /**
         * Callback methods
         */
        private void OnInitialized(UnibillState result) {

            switch (result) {
                case UnibillState.SUCCESS: {
                    Prepare();
                    break;
                }

                case UnibillState.SUCCESS_WITH_ERRORS: {
                    // Only the first reported error is logged. Both success states still call
                    // Prepare.
                    Logger.GetInstance().LogError(Unibiller.Errors[0].ToString());
                    Prepare();
                    break;
                }

                case UnibillState.FAILED: {
                    // Prepare is not called, so "StandardPurchasingInitialized" is never posted
                    // and prices are not refreshed.
                    Logger.GetInstance().LogError(Unibiller.Errors[0].ToString());
                    break;
                }
            }

            // Logged for every state, including failure.
            Logger.GetInstance().Log("OnInitialized: " + result.ToString());
        }

        private void Prepare() {
            NotificationSystem.GetInstance().Post("StandardPurchasingInitialized");
        }

        private void OnTransactionsRestored(bool success) {
        }

        private void OnPurchased(PurchaseEvent e) {

            Assertion.Assert(productMapping.ContainsKey(e.PurchasedItem.Id));
            // Purchased products must also appear in the serialized products list.
            int softCurrencyValue = productMapping[e.PurchasedItem.Id];

            // Create a receipt id that will be sent with the dispatcher signal
            string receiptId = Guid.NewGuid().ToString();

            // Set by reference, so it doesn't create garbage in the game loop
            purchaseData.Set(e.PurchasedItem.Id, receiptId);
            // The receipt id sent here is a fresh GUID, not the store receipt, which is only
            // written to the log below.
            onPurchaseSignal.Dispatch(purchaseData);

            Logger.GetInstance().Log("Receipt on purchase: " + e.Receipt);
            // The same GUID goes into the notification, so the signal and the notification carry
            // matching receipt ids.
            PostHonorPurchase(e.PurchasedItem.Id, receiptId, softCurrencyValue, e.PurchasedItem.localizedDescription);
        }

        private void PostHonorPurchase(string productId, string receipt, int softCurrencyValue, string itemDescription) {

            NotificationInstance notificationInstance = NotificationSystem.GetInstance().Start("StandardInAppPurchaseSuccessful");
            notificationInstance.AddParameter("ProductId", productId);
            notificationInstance.AddParameter("Receipt", receipt);
            // The value is wrapped back into ObscuredInt and boxed as object. Readers of
            // "ResourceValue" get an ObscuredInt, not an int.
            ObscuredInt resourceValue = softCurrencyValue;
            notificationInstance.AddParameter("ResourceValue", (object)resourceValue);
            notificationInstance.AddParameter("ItemDescription", itemDescription);
            NotificationSystem.GetInstance().Post(notificationInstance);
        }

        private void OnCancelled(PurchasableItem item) {
            // The cancelled item is not passed on; only a bare notification is posted.
            NotificationSystem.GetInstance().Post("InAppPurchaseCancelled");
        }

        private void OnFailed(PurchasableItem item) {
            // As with cancellation, only a parameterless notification is posted.
            NotificationSystem.GetInstance().Post("InAppPurchaseFailed");
        }
    }
}
