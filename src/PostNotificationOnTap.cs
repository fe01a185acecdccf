/*
 * Posts one configured notification each time the sibling BoundedTapProcessor reports a tap.
 */
using Common.Notification;
using UnityEngine;

/**
 * This script posts a notification when the object is tapped.
 *  * 
 * 2013-11-10 Initial revision
 */ 
[RequireComponent (typeof(BoundedTapProcessor))]
public class PostNotificationOnTap : MonoBehaviour {

	[SerializeField]
	private string notificationToPost;

	/**
	 * Initialisation methods
	 */
	private void Awake () {

		Assertion.AssertNotEmpty(notificationToPost, "notificationToPost");

		BoundedTapProcessor tapper = GetComponent<BoundedTapProcessor>();
		Assertion.AssertNotNull (tapper);

		// A tap needs a press and a release both inside the colliders, with at most 10 px of
		// movement between them.
		tapper.AddOnTapRoutine (() => {
			NotificationSystem.GetInstance().Post(notificationToPost);
		});
	}
}
