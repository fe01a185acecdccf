/*
 * Grows a target while it is being touched and snaps it back afterwards, using a two-state Fsm.
 * Touched-inside sends the TOUCHED event. Dragging past the threshold or releasing inside sends
 * RELEASED. Update ticks the Fsm each frame, which animates the ScaleAction while in the touched
 * state.
 */
using Common.Fsm;
using Common.Fsm.Action;
using UnityEngine;

/**
 * This script scales a target while it is touched.
 *  * 
 * 2013-11-10 Initial revision
 */
[RequireComponent (typeof(BoundedTouchProcessor))]
public class ScaleOnTouchedInside : MonoBehaviour {

    // States
    private const string IDLE = "Idle";
    /// <summary>
    /// Used both as a state name and as the event that enters it.
    /// </summary>
    private const string TOUCHED = "Touched";
    /// <summary>
    /// Used only as an event name, for the transition back to idle.
    /// </summary>
    private const string RELEASED = "Released";
    private const string FINISHED = "Finished";

    [SerializeField]
    private Transform scaleTarget;
    [SerializeField]
    private Vector3 normalScale = VectorUtils.ONE;
    [SerializeField]
    private Vector3 touchedScale = new Vector3(1.1f, 1.1f, 1.1f);
    [SerializeField]
    private float scaleDuration = .5f;

    /// <summary>
    /// Passed to ScaleAction to pick which time source drives the animation.
    /// </summary>
    [SerializeField] private string timeReferenceName = "WorldTime";

    private Fsm fsm;

    /**
     * Initialisation methods
     */
    private void Awake () {

        Assertion.AssertNotNull (scaleTarget);
        Assertion.AssertNotEmpty(timeReferenceName);

        // Must come before the handlers below are added, because each of them uses fsm.
        PrepareFsm();

        BoundedTouchProcessor tapper = GetComponent<BoundedTouchProcessor>();
        Assertion.AssertNotNull (tapper);

        tapper.AddTouchedInsideAction (() => {
            fsm.SendEvent(TOUCHED);
        });

        tapper.AddTouchMovedOutsideAction (MarkAsReleased);
        // A drag beyond the threshold gives no later release event, so both paths are needed to
        // return the target to idle.
        tapper.AddTouchReleasedInsideAction (MarkAsReleased);
    }

    private void MarkAsReleased() {
        fsm.SendEvent(RELEASED);
    }

    private void PrepareFsm() {

        fsm = new Fsm(gameObject.name + ".ScaleOnTouchedInside");

        // Register all states
        FsmState idle = fsm.AddState(IDLE);
        FsmState touched = fsm.AddState(TOUCHED);

        idle.AddAction (new FsmDelegateAction (
            idle, 
            owner => {
                // Entering idle sets the normal scale at once; there is no animation back down.
                scaleTarget.localScale = normalScale;
            }
        ));

        // Set all transitions for the different states
        ScaleAction scaler = new ScaleAction(touched, timeReferenceName);
        // Animates scaleTarget from normalScale to touchedScale over scaleDuration while the
        // touched state is active.
        scaler.Init(scaleTarget, normalScale, touchedScale, scaleDuration);
        touched.AddAction(scaler);

        idle.AddTransition(TOUCHED, touched);
        touched.AddTransition(RELEASED, idle);

        // Everything's ready, start fsm now, automatically
        fsm.Start(IDLE);
    }

    private void Update() {
        // Without this tick, the scale action would never advance.
        fsm.Update();
    }
}
