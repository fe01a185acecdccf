/*
 * Turns the pointer stream from a sibling TouchInputProcessor into two callbacks: a tap routine
 * and a touched-outside routine. Awake registers ProcessInput as the processor's per-frame
 * delegate. ProcessInput then steps through press, hold and release, keeping its state in
 * touchStarted and touchStartPosition. IsTouchInsideACollider tests the pointer by casting a ray
 * from the reference camera into each assigned collider. A tap fires only when the press starts
 * inside a collider, the pointer never moves more than the threshold in screen pixels, and the
 * release is also inside a collider.
 */
using UnityEngine;

/**
 * This class checks for a press and release, whose distance is less than MAX_DISTANCE_FROM_START. 
 * If the press is outside all colliders, then onTouchOutside is dispatched. If the press
 * is within any of the collider bounds AND the release is within any of the
 * collider bounds, then "onTapRoutines" is dispatched.
 * 
 * 2013-11-13 Initial revision
 */
[RequireComponent(typeof(TouchInputProcessor))]
public class BoundedTapProcessor : BaseBehaviour {

	/*
	 * Private events 
	 */

	private event Routine onTapRoutines;
	private event Routine onTouchOutsideRoutines;

	// If both have less distance, then we have a valid click
	private const float MAX_DISTANCE_FROM_START = 10f;
	/// <summary>
	/// Compared against sqrMagnitude so no square root is needed; 100 is 10 squared, so the two
	/// constants must change together.
	/// </summary>
	private const float MAX_DISTANCE_FROM_START_SQUARED = 100f;

	[SerializeField]
	private Collider[] touchBounds;

	/// <summary>
	/// Cached in Awake; it supplies the camera used for every ray and calls ProcessInput each
	/// frame.
	/// </summary>
	private TouchInputProcessor touchProcessor;

	/*
	 * Used for keeping track of touching project actions
	 */
	private bool touchStarted;
	/// <summary>
	/// Screen-space pixel position at the moment of a valid press, in Input.mousePosition
	/// coordinates.
	/// </summary>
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
		// The setter replaces any earlier delegate, so this component owns the processor's touch
		// callback. ProcessInput only runs on frames where the processor finds an active,
		// unblocked layer.
		touchProcessor.SetTouchInputDelegate(ProcessInput);
	}

	public void AddOnTapRoutine(Routine onTap) {
		onTapRoutines += onTap;
	}

	public void AddOnTouchOutsideRoutine(Routine onTouchOutside) {
		onTouchOutsideRoutines += onTouchOutside;
	}

	/*
* touch processing methods
*/
	private void ProcessInput() {

		// it is not necessary to check which camera is being used to process this input, because we'll be checking for intersections
		// on click bounding colliders, so we don't have to worry about the camera that contains the cameraBoundingCollider
		Camera camera = touchProcessor.ReferenceCamera;

		// Pressing down, flag touch
		if (Input.GetMouseButtonDown(0)) {
			// A press outside every collider never sets touchStarted, so that gesture can never
			// produce a tap.
			if(IsTouchInsideACollider()) {
				touchStarted = true;
				touchStartPosition = Input.mousePosition;
			} else {
				if (onTouchOutsideRoutines != null) {
					onTouchOutsideRoutines();
				}
			}
		}

		// Check if the touch is still inside, with a certain threshold
		if (Input.GetMouseButton(0)) {
			if (!touchStarted) {
				return;
			}
			// Example: start (100,100), now (106,108): 36+64=100, which is not above 100, so the
			// touch stays valid. At (107,108) the value is 113, and the touch is dropped for the
			// rest of the gesture.
			float distFromStart = (Input.mousePosition - touchStartPosition).sqrMagnitude;
			if (distFromStart > MAX_DISTANCE_FROM_START_SQUARED) {
				touchStarted = false;
			}
		}


		// if the touch has been abandoned, reject as if no touch has occured
		// when the user lifts his finger, it docks at the initial click position
		if (Input.GetMouseButtonUp(0)) {
			if (!touchStarted) {
				return;
			}
			// The release point is tested again, so a touch that slid off the collider by less
			// than 10 pixels gives no tap. touchStarted is cleared either way.
			if(IsTouchInsideACollider() && onTapRoutines != null) {
				onTapRoutines();
			}
			touchStarted = false;
		}
	}

	private bool IsTouchInsideACollider() {

		Ray ray = touchProcessor.ReferenceCamera.ScreenPointToRay(Input.mousePosition);

		// if there is a single bounding collider involved and the "touch" intersects two colliders, then only report one touch!
		foreach (Collider bounds in touchBounds) {
			// The ray is limited to 1000 world units. The first collider hit ends the search, so
			// overlapping colliders still count as one touch.
			if (bounds.Raycast(ray, out hit, 1000)) {
				return true;
			}
		}
		return false;
	}
}
