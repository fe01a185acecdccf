/*
 * Turns each "AddConsumable" notification into a dispatch of the injected
 * IncrementPlayerPropertySignal. The notification's "Property" string is passed through unchanged.
 * The handler registers with the notification system in Awake and unregisters in OnDestroy.
 */
using Common.Notification;
using UnityEngine;
using strange.extensions.mediation.impl;

namespace Game
{
    // Sends a signal to modify a player consumable power-up when the player buys one.
    public class ConsumablePowerUpPurchaseHandler : View, NotificationHandler
    {
        /// <summary>
        /// Filled in by the strange injection framework; it must be set before an "AddConsumable"
        /// notification arrives, because AddConsumable dispatches on it directly.
        /// </summary>
        [Inject]
        public IncrementPlayerPropertySignal incrementPlayerProperty { get; set; }

        void Awake()
        {
            NotificationSystem.GetInstance().AddHandler(this);
        }

        void OnDestroy()
        {
            NotificationSystem.GetInstance().RemoveHandler(this);
        }

        public string GetNotificationHandlerId()
        {
            return "ConsumablePowerUpPurchaseHandler";
        }

        public void HandleNotification(Notification notification)
        {
            switch (notification.GetId())
            {
                case "AddConsumable":
                    AddConsumable(notification);
                    break;
            }
        }

        // Simply adds a consumable property by 1.
        private void AddConsumable(Notification notification)
        {
            string propertyId = notification.GetParameter<string>("Property");

            incrementPlayerProperty.Dispatch(propertyId);
        }
    }
}
