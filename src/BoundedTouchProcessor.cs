/*
 * Reports touch phases for a set of colliders through five subscribable events: pressed inside,
 * pressed outside, moved beyond the threshold, released inside and released outside. Awake hands
 * ProcessInput to the sibling TouchInputProcessor and sizes a small probe box. Each inside test
 * re-centres that box on the pointer's world position and checks it against each collider's world
 * bounds with Intersects2D. Only a press that starts inside can lead to a move or release event.
 * Activate and Deactivate switch the whole pipeline on and off.
 */
using Common;
using UnityEngine;

/**
 * This class uses a TouchInputProcessor to continuously check if a touch is within the specified bounds. 
 * When a touch hasn't traveled MAX_DISTANCE_FROM_START, and is was within bounds when the touch started
 * and, when it finishes, it's still in bounds, then touchedAction is dispatched.
 */
[RequireComponent(typeof(TouchInputProcessor))]
public class BoundedTouchProcessor : BaseBehaviour {

	/// <summary>
	/// Squared at use (10*10=100) and compared with the squared screen-pixel distance.
	/// </summary>
	private static readonly float MAX_DISTANCE_FROM_START = 10f;

	/*
	 * Private events 
	 */
	private event Routine touchedInsideActions;
	private event Routine touchedOutsideActions;
	private event Routine touchMovedOutsideActions;
	private event Routine touchReleasedInsideActions;
	private event Routine touchReleasedOutsideActions;

	[SerializeField]
	private Collider[] touchBounds;

	/// <summary>
	/// Edge length in world units of the cube-shaped probe. It is read once in Awake, so later
	/// changes do not resize touchBox.
	/// </summary>
	[SerializeField]
	private float touchSize = .05f;

	private TouchInputProcessor touchProcessor;

	/// <summary>
	/// Size fixed in Awake; only its centre moves, on every inside test.
	/// </summary>
	private Bounds touchBox;

	/*
	 * Used for keeping track of touching project actions
	 */
	private bool touchStarted;
	/// <summary>
	/// When false, ProcessInput ignores all input. touchStarted is left untouched, so a touch
	/// already held when deactivated keeps its flag.
	/// </summary>
	private bool activated = true;
	private Vector3 touchStartPosition;

	// Used to optimise collider.Raycast() method
	private RaycastHit hit = new RaycastHit ();

	/*
 * publicly available methods
 */
	public delegate void Routine();

	/*
	 * Initialisation methods
	 */
	private void Awake() {

		Assertion.Assert(touchBounds.Length > 0, "Some collider bounds should be assigned.");

		touchProcessor = GetRequiredComponent<TouchInputProcessor>();
		touchProcessor.SetTouchInputDelegate(ProcessInput);

		// The starting centre does not matter, because IsTouchInsideACollider sets the centre
		// before every intersection test.
		touchBox = new Bounds(VectorUtils.ZERO, new Vector3(touchSize, touchSize, touchSize));
	}

	public void AddTouchedInsideAction(Routine routine) {
		touchedInsideActions += routine;
	}

	public void AddTouchedOutsideAction(Routine routine) {
		touchedOutsideActions += routine;
	}

	public void AddTouchMovedOutsideAction(Routine routine) {
		touchMovedOutsideActions += routine;
	}

	public void AddTouchReleasedInsideAction(Routine routine) {
		touchReleasedInsideActions += routine;
	}

	public void AddTouchReleasedOutsideAction(Routine routine) {
		touchReleasedOutsideActions += routine;
	}

	/*
	 * touch processing methods
	 */
	private void ProcessInput() {

		if (!activated) {
			return;
		}

		// it is not necessary to check which camera is being used to process this input, because we'll be checking for intersections
		// on click bounding colliders, so we don't have to worry about the camera that contains the cameraBoundingCollider
		Camera camera = touchProcessor.ReferenceCamera;

		// Pressing down, flag touch
		if (Input.GetMouseButtonDown(0)) {
			if (IsTouchInsideACollider()) {
				touchStarted = true;
				touchStartPosition = Input.mousePosition;
				// Fires on the press frame, before any move or release event for the same gesture.
				InvokeRoutine(touchedInsideActions);
			} else {
				// touchStarted stays false, so after a press outside no move or release event
				// fires until the next press.
				InvokeRoutine(touchedOutsideActions);
			}
		}

		// Check if the touch is still inside, with a certain threshold
		if (Input.GetMouseButton(0)) {
			if (!touchStarted) {
				return;
			}
			float distFromStart = (Input.mousePosition - touchStartPosition).sqrMagnitude;
			// Example: moving 8 px right and 7 px down gives 64+49=113 > 100. touchStarted is
			// cleared, so this event fires at most once per gesture and the later release is
			// ignored.
			if (distFromStart > MAX_DISTANCE_FROM_START * MAX_DISTANCE_FROM_START) {
				touchStarted = false;
				InvokeRoutine(touchMovedOutsideActions);
			}
		}

		// if the touch has been abandoned, reject as if no touch has occured
		// when the user lifts his finger, it docks at the initial click position
		if (Input.GetMouseButtonUp(0)) {
			if (!touchStarted) {
				return;
			}
			// Reached only when the press began inside and stayed within 10 px. The side of the
			// bounds at release picks the event.
			if (IsTouchInsideACollider()) {
				InvokeRoutine(touchReleasedInsideActions);
			} else {
				InvokeRoutine(touchReleasedOutsideActions);
			}
			touchStarted = false;
		}
	}

	private bool IsTouchInsideACollider() {

		// The test uses each collider's axis-aligned bounds rather than its exact shape.
		touchBox.center = touchProcessor.ReferenceCamera.ScreenToWorldPoint(Input.mousePosition);

		// if there is a single bounding collider involved and the "touch" intersects two colliders, then only report one touch!
		for (int i = 0; i < touchBounds.Length; i++) {
			if (touchBounds[i].bounds.Intersects2D(touchBox)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// An event with no subscribers is null, so every raise goes through this check.
	/// </summary>
	private void InvokeRoutine(Routine routine) {
		if (routine != null) {
			routine();
		}
	}

	private void OnDrawGizmos() {
	}

	/// <summary>
	/// Draws the probe size as a yellow cube at this object's position. While a touch is held it
	/// also draws the probe at its last centre in magenta. The colour is reset to white afterwards.
	/// </summary>
	private void RenderGizmo() {

		Gizmos.color = Color.yellow;

		Gizmos.DrawWireCube(transform.position, new Vector3(touchSize, touchSize, touchSize));

		Gizmos.color = Color.white;

		if (touchStarted) {
			Gizmos.color = Color.magenta;
			Gizmos.DrawWireCube(touchBox.center, touchBox.size);
			Gizmos.color = Color.white;
		}
	}

	public void Activate() {
		activated = true;
	}

	public void Deactivate() {
		activated = false;
	}
}
