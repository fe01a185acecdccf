/*
 * Activates or deactivates a target object, by default this component's own object, when a
 * notification id matches one of the configured activate or deactivate ids. Awake folds the
 * single-string fields into the lists so that matching checks only the lists. A "LevelLoaded"
 * notification restores the default active state instead of being matched.
 */
using System.Collections.Generic;
using Common;
using Common.Notification;
using UnityEngine;

/// <summary>
///     Toggle activation of a target game object based on the notification.
/// </summary>
public class ToggleActivateOnNotification : MonoBehaviour, NotificationHandler {
    [SerializeField] private GameObject target;

    [SerializeField] private string activateNotification;
    [SerializeField] private List<string> activateNotifications;
    [SerializeField] private string deactivateNotification;
    [SerializeField] private List<string> deactivateNotifications;
    [SerializeField] private bool activatedByDefault = true;

    void Awake() {
        bool hasActivateNotification = !string.IsNullOrEmpty(activateNotification) || activateNotifications.Count > 0;
        bool hasDeactivateNotification = !string.IsNullOrEmpty(deactivateNotification) || deactivateNotifications.Count > 0;
        // At least one activate or deactivate id must be configured, either as the single string
        // or in a list.
        Assertion.Assert(hasActivateNotification || hasDeactivateNotification);

        if (target == null) {
            target = gameObject;
        }

        if (!string.IsNullOrEmpty(activateNotification)) {
            activateNotifications.Add(activateNotification);
        }

        if (!string.IsNullOrEmpty(deactivateNotification)) {
            deactivateNotifications.Add(deactivateNotification);
        }

        NotificationSystem.GetInstance().AddHandler(this);
        target.SetActive(activatedByDefault);
    }

    void OnDestroy() {
        NotificationSystem.GetInstance().RemoveHandler(this);
    }

    public string GetNotificationHandlerId() {
        // The id is built from the target's name, so two of these components with same-named
        // targets produce the same handler id.
        return target.name + ".ToggleActivateOnNotification";
    }

    public void HandleNotification(Notification notification) {
        if ("LevelLoaded".Equals(notification.GetId())) {
            target.SetActive(activatedByDefault);
            return;
        }

        if (activateNotifications.Contains(notification.GetId())) {
            target.SetActive(true);
        }

        // An id present in both lists leaves the target deactivated, because the deactivate check
        // runs second.
        if (deactivateNotifications.Contains(notification.GetId())) {
            target.SetActive(false);
        }
    }
}
