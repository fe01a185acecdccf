/*
 * Keeps a ButtonView's pressed look in step with the sibling BoundedTouchProcessor. The view is
 * marked pressed when a press starts inside, and marked normal when the touch drags beyond the
 * threshold or is released inside.
 */
using UnityEngine;

/**
 * This script updates a button view as it is pressed and released.
 *  * 
 * 2013-11-10 Initial revision
 */
[RequireComponent (typeof(BoundedTouchProcessor))]
public class UpdateButtonViewOnBoundedTouchEvent : MonoBehaviour {

	[SerializeField]
	private ButtonView buttonView;

	/**
	 * Initialisation methods
	 */
	private void Awake () {

		Assertion.AssertNotNull(buttonView);

		// RequireComponent keeps a BoundedTouchProcessor on this object, so the lookup is not
		// asserted here.
		BoundedTouchProcessor tapper = GetComponent<BoundedTouchProcessor>();
		tapper.AddTouchedInsideAction (() => {
			buttonView.MarkAsPressed();
		});
		tapper.AddTouchMovedOutsideAction (() => {
			buttonView.MarkAsNormal();
		});
		tapper.AddTouchReleasedInsideAction (() => {
			buttonView.MarkAsNormal();
		});
	}
}
