/*
 * Serializable bundle of shake settings, filled in the Unity inspector and exposed only through
 * read-only properties: a notification id, a duration, a range, a velocity and a flag for shaking
 * only when visible.
 */
using UnityEngine;

namespace Game {

    [System.Serializable]
    public class ShakeParams {

        [SerializeField] private string notificationId;
        [SerializeField] private float duration;
        [SerializeField] private float range;
        [SerializeField] private float velocity;
        /// <summary>
        /// Read by nothing in this class itself; its meaning is left to whatever consumes these
        /// parameters.
        /// </summary>
        [SerializeField] private bool shakeOnlyIfVisible;

        public string NotificationId {
            get { return notificationId; }
        }

        public float Duration {
            get { return duration; }
        }

        public float Range {
            get { return range; }
        }

        public float Velocity {
            get { return velocity; }
        }

        public bool ShakeOnlyIfVisible {
            get { return shakeOnlyIfVisible; }
        }
    }
}
