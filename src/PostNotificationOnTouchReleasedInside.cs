/*
 * Posts one configured notification each time a touch is released inside the sibling
 * BoundedTouchProcessor's bounds.
 */
using Common.Notification;
using UnityEngine;

/**
 * This script posts a notification when a touch is released inside the bounds.
 *  * 
 * 2013-11-10 Initial revision
 */ 
[RequireComponent (typeof(BoundedTouchProcessor))]
public class PostNotificationOnTouchReleasedInside : MonoBehaviour {

	[SerializeField]
	private string notificationToPost;

	/**
	 * Initialisation methods
	 */
	private void Awake () {
		BoundedTouchProcessor tapper = GetComponent<BoundedTouchProcessor>();
		Assertion.AssertNotNull (tapper);

		// The field is read when the release happens, so the value serialized at that moment is
		// the one posted.
		tapper.AddTouchReleasedInsideAction (() => {
			NotificationSystem.GetInstance().Post(notificationToPost);
		});
	}
}
