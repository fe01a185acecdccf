/*
 * A component that shows its view and pushes its input layer when one of its open notifications is
 * posted, and hides the view and pops the layer when one of its close notifications arrives. The
 * open flag makes repeated open or close notifications do nothing, so the layer is pushed and
 * popped at most once per opening.
 */
using Common.Notification;
using Game.Input;
using UnityEngine;

namespace Game {
    /// <summary>A popup opened and closed by notifications; while it is open its input layer is on top.</summary>
    public class ModalPrompt : MonoBehaviour, NotificationHandler {
        [SerializeField] private string inputLayerName;
        [SerializeField] private GameObject view;
        [SerializeField] private string[] openNotifications;
        [SerializeField] private string[] closeNotifications;

        private bool open;

        private void Awake() {
            Assertion.AssertNotEmpty(inputLayerName);
            Assertion.AssertNotNull(view);
            Assertion.Assert(openNotifications.Length > 0);
            // The view starts hidden and the handler registers here, so the prompt reacts from the
            // first notification posted.
            view.SetActive(false);
            NotificationSystem.GetInstance().AddHandler(this);
        }

        private void OnDestroy() {
            NotificationSystem.GetInstance().RemoveHandler(this);
        }

        public string GetNotificationHandlerId() {
            return gameObject.name + ".ModalPrompt";
        }

        public void HandleNotification(Notification notification) {
            if (!open && HasOpenNotification(notification.GetId())) {
                open = true;
                InputLayerSystem.GetInstance().Push(inputLayerName);
                view.SetActive(true);
            } else if (open && System.Array.IndexOf(closeNotifications, notification.GetId()) >= 0) {
                open = false;
                view.SetActive(false);
                // The view is hidden before its layer is popped, the reverse of the opening order.
                InputLayerSystem.GetInstance().Pop(inputLayerName);
            }
        }

        public bool HasOpenNotification(string notificationId) {
            return System.Array.IndexOf(openNotifications, notificationId) >= 0;
        }
    }
}
