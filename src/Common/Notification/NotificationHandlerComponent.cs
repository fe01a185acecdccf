using UnityEngine;

namespace Common.Notification {
    /// <summary>A MonoBehaviour handler; the NotificationSystemComponent above it registers it.</summary>
    public abstract class NotificationHandlerComponent : MonoBehaviour, NotificationHandler {
        public abstract string GetNotificationHandlerId();

        public abstract void HandleNotification(Notification notification);
    }
}
