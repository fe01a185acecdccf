/*
 * Posts a configured list of notifications whenever a press lands outside the sibling
 * BoundedTouchProcessor's bounds. This works, for example, to dismiss something by tapping
 * elsewhere.
 */
using Common.Notification;
using UnityEngine;

namespace Game {
    public class PostNotificationsOnTouchOutside : MonoBehaviour {

        [SerializeField] private string[] notificationsToPost;

        private void Awake() {

            Assertion.Assert (notificationsToPost.Length > 0);

            BoundedTouchProcessor tapper = GetComponent<BoundedTouchProcessor>();
            Assertion.AssertNotNull (tapper);
            // Touched-outside fires on the press frame, not on release.
            tapper.AddTouchedOutsideAction (PostNotifications);
        }

        private void PostNotifications() {
            NotificationSystem notificationSystem = NotificationSystem.GetInstance();
            for (int i = 0; i < notificationsToPost.Length; i++) {
                // Each name is checked only when it is posted, not in Awake.
                Assertion.AssertNotEmpty(notificationsToPost[i]);
                notificationSystem.Post(notificationsToPost[i]);
            }
        }
    }
}
