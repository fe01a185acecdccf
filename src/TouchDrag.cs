/*
 * Drags a target transform by mouse or touch in world space, clamps it to limits computed from two
 * bounds, and lets it coast after release with constant deceleration. The touch processor calls
 * ProcessInput, which first records the press, drag and release points and then moves the target.
 * Init must supply the target and bounds before anything moves, and the first callback only caches
 * the reference camera. While dragging, the target moves by the finger's offset from a reference
 * point and velocity is measured; after release, each axis slows to zero or stops at a limit.
 */
using Common;
using Common.Time;
using UnityEngine;

/// <summary>
///     Provides drag movement of a target in the screen space for touch input devices.
///     Notes:
///     + No care on how the camera is transformed. The existing camera is used as { projectionMatrix } * { cameraMatrix }
/// </summary>
[RequireComponent(typeof(TouchInputProcessor))]
public class TouchDrag : MonoBehaviour {
    [SerializeField] private string timeReferenceName;
    [SerializeField] private float dragFactor = 1.0f;

    private Transform target;
    private Bounds targetBounds;
    private Bounds limitBounds;

    private Camera referenceCamera;
    private Vector3 cameraPositionOnStartDrag;
    private Vector3 mouseDownPoint;
    private Vector3 translatedMouseDownPoint;
    private Vector3 currentMousePoint;
    private bool dragStarted;

    /// <summary>
    /// World units per second of the referenced time, recorded while dragging and reduced by
    /// decelerationConst per second after release.
    /// </summary>
    private Vector3 velocity = default(Vector2);
    private float decelerationConst = 12.5f;
    private float topLimit, bottomLimit, leftLimit, rightLimit;

    // Framework
    private TouchInputProcessor touchProcessor;
    private TimeReference timeReference;

    /// <param name="target">The target to be dragged</param>
    /// <param name="targetBounds">The boundary of the target when it is at its zero position</param>
    /// <param name="limitBounds">The limit boundary of the target, i.e the target cannot go beyond this boundary</param>
    public void Init(Transform target, Bounds targetBounds, Bounds limitBounds) {
        this.target = target;
        this.targetBounds = targetBounds;
        this.limitBounds = limitBounds;

        // The limits are the range of target positions that keeps its zero-position bounds inside
        // limitBounds. Example: a target max y of 5 and a limit max y of 8 give topLimit 3, so the
        // target can rise 3 units.
        topLimit = limitBounds.max.y - targetBounds.max.y;
        bottomLimit = limitBounds.min.y - targetBounds.min.y;
        leftLimit = limitBounds.min.x - targetBounds.min.x;
        rightLimit = limitBounds.max.x - targetBounds.max.x;
    }

    void Awake() {
        touchProcessor = GetComponent<TouchInputProcessor>();
        Assertion.AssertNotNull(touchProcessor);
        touchProcessor.SetTouchInputDelegate(ProcessInput);
        timeReference = TimeReferencePool.GetInstance().Get(timeReferenceName);
        Assertion.AssertNotNull(timeReference);
    }

    private void ProcessInput() {
        ProcessTouch();
        UpdatePosition();
    }

    #region Touch processing

    private void ProcessTouch() {
        // The first call only caches the camera and returns, so input on that frame is skipped.
        if (referenceCamera == null) {
            referenceCamera = touchProcessor.ReferenceCamera;
            return;
        }

        if (target == null) {
            return;
        }

        if (Input.GetMouseButtonDown(0)) { // Mouse down
            mouseDownPoint = referenceCamera.ScreenToWorldPoint(Input.mousePosition);
            translatedMouseDownPoint = mouseDownPoint;
            currentMousePoint = mouseDownPoint;
            cameraPositionOnStartDrag = target.position;
            dragStarted = true;
        } else if (Input.GetMouseButton(0)) { // Dragging
            if (dragStarted) {
                currentMousePoint = referenceCamera.ScreenToWorldPoint(Input.mousePosition);
            }
        } else if (Input.GetMouseButtonUp(0)) { // Mouse up
            dragStarted = false;
        }
    }

    #endregion

    private void UpdatePosition() {
        // A paused time reference freezes both dragging and coasting, while ProcessTouch still
        // records the touch state.
        if (Comparison.TolerantEquals(timeReference.TimeScale, 0.0f)) {
            // No forward in time, no position update
            return;
        }

        if (target == null) {
            return;
        }

        DoFrameUpdate();
    }

    private void DoFrameUpdate() {
        float initialVelocityY = velocity.y;

        if (dragStarted) {
            // Process input
            Vector3 deltaInput = translatedMouseDownPoint - currentMousePoint;
            deltaInput *= dragFactor;
            // The move for this frame divided by DeltaTime is kept for the coast after release.
            // Example: 0.02 units in a 0.02 frame gives 1 unit per second.
            velocity = deltaInput / timeReference.DeltaTime;
            Vector3 nextPosition = target.position;
            nextPosition += deltaInput;
            float nextPositionX = nextPosition.x;

            // At a horizontal limit the reference x moves to the finger as it stands after the clamped
            // move. The offset stops building past the edge, and reversing responds at once.
            if (nextPositionX > rightLimit || nextPositionX < leftLimit) {
                velocity.x = 0.0f;
                // Example: rightLimit 3, target x 2.9 and an x offset of 0.3 give 3.2, so the
                // reference is set 0.1 from the finger and the target stops at 3.
                translatedMouseDownPoint.x = currentMousePoint.x + Utils.Clamp(nextPositionX, leftLimit, rightLimit) - target.position.x;
            }

            float nextPositionY = nextPosition.y;

            if (nextPositionY > topLimit || nextPositionY < bottomLimit) {
                velocity.y = 0.0f;
                translatedMouseDownPoint.y = currentMousePoint.y + Utils.Clamp(nextPositionY, bottomLimit, topLimit) - target.position.y;
            }

            // limits
            nextPosition.x = Utils.Clamp(nextPosition.x, leftLimit, rightLimit);
            nextPosition.y = Utils.Clamp(nextPosition.y, bottomLimit, topLimit);

            target.position = nextPosition;
        } else {
            // After release, the two axes decelerate separately, and then the target moves by the
            // remaining velocity.
            ProcessHorizontalVelocityWithoutTouch();
            ProcessVerticalVelocityWithoutTouch();
            UpdatePositionDueToVelocity();
        }
    }

    private void ProcessHorizontalVelocityWithoutTouch() {
        if (Comparison.TolerantEquals(velocity.x, 0.0f)) {
            return;
        }

        if (target.position.x > rightLimit || target.position.x < leftLimit) {
            velocity.x = 0.0f;
            return;
        }

        // Speed lost this frame. Example: 12.5 × 0.02 = 0.25, so a velocity of 1 falls to 0.75,
        // while a velocity of 0.2 drops to zero instead of changing sign.
        float currentDeceleration = decelerationConst * timeReference.DeltaTime;

        if (currentDeceleration > Mathf.Abs(velocity.x)) {
            velocity.x = 0.0f;
        } else {
            velocity.x -= (velocity.x > 0 ? 1 : -1) * currentDeceleration;
        }
    }

    private void ProcessVerticalVelocityWithoutTouch() {
        if (Comparison.TolerantEquals(velocity.y, 0.0f)) {
            return;
        }

        // Same rule as the horizontal axis, using the top and bottom limits: a target already
        // outside them stops coasting on that axis.
        if (target.position.y > topLimit || target.position.y < bottomLimit) {
            velocity.y = 0.0f;
            return;
        }

        float currentDeceleration = decelerationConst * timeReference.DeltaTime;

        if (currentDeceleration > Mathf.Abs(velocity.y)) {
            velocity.y = 0.0f;
        } else {
            velocity.y -= (velocity.y > 0 ? 1 : -1) * currentDeceleration;
        }
    }

    private void UpdatePositionDueToVelocity() {
        Vector3 deltaVelocity = velocity * timeReference.DeltaTime;
        Vector3 nextPosition = target.position;
        nextPosition += deltaVelocity;

        // If the next target position is beyond limit, then zero velocity
        if (nextPosition.x < leftLimit || nextPosition.x > rightLimit) {
            velocity.x = 0.0f;
        }

        if (nextPosition.y < bottomLimit || nextPosition.y > topLimit) {
            velocity.y = 0.0f;
        }

        // limits
        nextPosition.x = Utils.Clamp(nextPosition.x, leftLimit, rightLimit);
        nextPosition.y = Utils.Clamp(nextPosition.y, bottomLimit, topLimit);

        target.position = nextPosition;
    }
}
