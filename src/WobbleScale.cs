/*
 * Loops a transform's scale between minScale and maxScale with a two-state machine. Each state
 * runs a ScaleAction over half the duration and sends FINISHED when it is done, and that event
 * moves the machine to the other state. Update advances the machine only while the component is
 * enabled. Deactivate freezes it and resets the scale, and Activate restarts it from the growing
 * state.
 */
using Common.Fsm;
using Common.Fsm.Action;
using UnityEngine;

public class WobbleScale: MonoBehaviour {

    private const string MIN_TO_MAX = "MinToMax";
    private const string FINISHED = "Finished";

    [SerializeField] private Transform transformToScale;
    [SerializeField] private Vector3 minScale = new Vector3(1, 1, 1);
    [SerializeField] private Vector3 maxScale = new Vector3(1.1f, 1.1f, 1.1f);
    [SerializeField] private float duration = 1;
    [SerializeField] private string timeReference = "WorldTime";
    private Fsm fsm;

    private void Awake() {
        PrepareFsm();
    }

    private void Update() {
        fsm.Update();
    }

    private void PrepareFsm() {
        fsm = new Fsm("WobbleScale." + name);

        FsmState minToMax = fsm.AddState(MIN_TO_MAX);
        FsmState maxToMin = fsm.AddState("MaxToMin");

        ScaleAction upScaleAction = new ScaleAction(minToMax, timeReference);
        // Each direction takes half of duration, so one full grow-and-shrink cycle lasts duration;
        // the default of 1 gives 0.5 seconds each way.
        upScaleAction.Init(transformToScale, minScale, maxScale, duration * 0.5f, FINISHED);
        minToMax.AddAction(upScaleAction);

        ScaleAction downScaleAction = new ScaleAction(maxToMin, timeReference);
        downScaleAction.Init(transformToScale, maxScale, minScale, duration * 0.5f, FINISHED);
        maxToMin.AddAction(downScaleAction);

        minToMax.AddTransition(FINISHED, maxToMin);
        maxToMin.AddTransition(FINISHED, minToMax);

        fsm.Start(MIN_TO_MAX);
    }

    public void Activate() {
        enabled = true;
        fsm.Start(MIN_TO_MAX);
    }

    public void Deactivate() {
        enabled = false;
        // The reset goes to VectorUtils.ONE whatever minScale is set to.
        transformToScale.localScale = VectorUtils.ONE;
    }
}
