using UnityEngine;
using Common.Notification;

/// <summary>An object's own (local) notification system.</summary>
public class NotificationSystemComponent : MonoBehaviour {
    private NotificationSystem system;

    // The handler components on this object and its children register nowhere themselves,
    // so they are added here.
    private void Awake() {
        foreach (NotificationHandlerComponent handler in GetComponentsInChildren<NotificationHandlerComponent>(true)) {
            GetSystem().AddHandler(handler);
        }
    }

    public void AddHandler(NotificationHandler handler) {
        GetSystem().AddHandler(handler);
    }

    public void RemoveHandler(NotificationHandler handler) {
        GetSystem().RemoveHandler(handler);
    }

    public void Post(string notificationId) {
        GetSystem().Post(notificationId);
    }

    public void Post(NotificationInstance notification) {
        GetSystem().Post(notification);
    }

    // Created on first use, since other components on the object may register before this Awake.
    private NotificationSystem GetSystem() {
        if (system == null) {
            system = new NotificationSystem();
        }
        return system;
    }
}
