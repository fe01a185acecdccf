/*
 * A lazily created singleton keeps an ordered handler list; posting hands a notification to each
 * handler in turn and returns once all have run. Handlers join with AddHandler and leave with
 * RemoveHandler, and Post skips handlers that are destroyed Unity objects. Callers borrow a
 * NotificationInstance by id, fill its parameters, then post it.
 */
using System.Collections.Generic;

namespace Common.Notification {
    /// <summary>
    /// Fills the parameters of a freshly borrowed notification before Post dispatches it.
    /// </summary>
    public delegate void NotificationInitializer(NotificationInstance notification);

    /// <summary>Synchronous publish/subscribe by string id, dispatched in registration order.</summary>
    public class NotificationSystem {
        private static NotificationSystem instance;

        private readonly List<NotificationHandler> handlers = new List<NotificationHandler>();
        // Dispatch runs over this copy, so handlers may be added or removed while it runs.
        private NotificationHandler[] snapshot;

        public static NotificationSystem GetInstance() {
            if (instance == null) {
                instance = new NotificationSystem();
            }
            return instance;
        }

        public void AddHandler(NotificationHandler handler) {
            // A handler already in the list is not added twice, so it receives each notification
            // once.
            if (handlers.Contains(handler)) {
                return;
            }
            handlers.Add(handler);
            // Clearing the snapshot makes the next Post rebuild it from the updated list.
            snapshot = null;
        }

        public void RemoveHandler(NotificationHandler handler) {
            if (handlers.Remove(handler)) {
                snapshot = null;
            }
        }

        public NotificationInstance Start(string id) {
            return NotificationInstance.Borrow(id);
        }

        /// <summary>
        /// Same as Start: both borrow an instance for the caller to fill and post.
        /// </summary>
        public NotificationInstance Begin(string id) {
            return NotificationInstance.Borrow(id);
        }

        public void Post(string id) {
            Post(NotificationInstance.Borrow(id));
        }

        public void Post(string id, NotificationInitializer initializer) {
            NotificationInstance notification = NotificationInstance.Borrow(id);
            // Runs before dispatch, so handlers see whatever parameters it added.
            initializer(notification);
            Post(notification);
        }

        public void Post(NotificationInstance notification) {
            if (snapshot == null) {
                snapshot = handlers.ToArray();
            }
            // If a handler adds or removes a handler, the field is cleared but this loop keeps the
            // old array, so a removed handler still gets this notification and a new one does not.
            NotificationHandler[] current = snapshot;
            for (int i = 0; i < current.Length; i++) {
                NotificationHandler handler = current[i];
                // Destroyed Unity objects compare equal to null.
                if (handler is UnityEngine.Object unityObject && unityObject == null) {
                    continue;
                }
                handler.HandleNotification(notification);
            }
        }
    }
}
