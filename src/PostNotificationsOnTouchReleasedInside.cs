/*
 * Posts every configured notification, in order, each time a touch is released inside the sibling
 * BoundedTouchProcessor's bounds.
 */
using Common.Notification;
using UnityEngine;

/**
 * This script posts several notifications when a touch is released inside the bounds.
 * 
 * 2013-11-10 Initial revision
 */ 
[RequireComponent (typeof(BoundedTouchProcessor))]
public class PostNotificationsOnTouchReleasedInside : MonoBehaviour {

    [SerializeField] private string[] notificationsToPost;

    private void Awake() {

        Assertion.Assert (notificationsToPost.Length > 0);

        BoundedTouchProcessor tapper = GetComponent<BoundedTouchProcessor>();
        Assertion.AssertNotNull (tapper);

        tapper.AddTouchReleasedInsideAction (() => {

            // Names are posted in array order, and each is checked for emptiness only when its
            // turn comes.
            for (int i = 0; i < notificationsToPost.Length; i++) {
                Assertion.AssertNotEmpty(notificationsToPost[i]);
                NotificationSystem.GetInstance().Post(notificationsToPost[i]);
            }
        });
    }
}
