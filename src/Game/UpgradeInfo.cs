/*
 * Shows a pop-up over a building with its upgrade gains, each prefixed with "+", animated by a
 * state machine. Rise grows the pop-up from zero scale while moving it up, and Stay waits two
 * seconds. Fall reverses the rise, and Kill ends the object through its SwarmItem. Init fills the
 * labels, parents the pop-up and restarts the machine at Rise. The machine is built only on the
 * first Init, so a reused object keeps its states, and Init must come before the first Update.
 * ForceEnd skips ahead to Fall.
 */
using Common.Fsm;
using Common.Fsm.Action;
using UnityEngine;

namespace Game {

  [RequireComponent(typeof(SwarmItem))]
  public class UpgradeInfo : MonoBehaviour {
    private const string RISE = "Rise";
    private const string FINISHED = "Finished";
    private const string FORCE_END = "ForceEnd";
    private static readonly string PLUS = "+";
    private const float RISE_FALL_DURATION = 0.25f;
    private const float STAY_DURATION = 2f;
    private static readonly Vector3 START_POSITION = new Vector3(0f, 0f, -0.05f);
    /// <summary>
    /// The rise offset reuses the 0.25 duration as its y distance, so the pop-up climbs 0.25 units
    /// in local space.
    /// </summary>
    private static readonly Vector3 RISE_POSITION = new Vector3(0f, RISE_FALL_DURATION, -0.05f);
    private const string FSM_NAME = "UpgradeInfo";

    [SerializeField] private tk2dTextMesh lifeLabel;
    [SerializeField] private tk2dTextMesh damageLabel;
    [SerializeField] private tk2dTextMesh rallyRangeLabel;

    private Transform cachedTransform;
    private SwarmItem swarmItem;
    private Fsm fsm;
    private FsmState rise;
    private FsmState stay;

    private void Awake() {
      Assertion.AssertNotNull(lifeLabel);
      Assertion.AssertNotNull(damageLabel);
      Assertion.AssertNotNull(rallyRangeLabel);
      cachedTransform = transform;
      swarmItem = GetComponent<SwarmItem>();
      Assertion.AssertNotNull(swarmItem);
    }

    /// <summary>
    /// Labels read as "+" followed by the value, so a life gain of 20 shows "+20".
    /// </summary>
    public void Init(int lifeValue, int damageValue, int rallyRangeValue, Transform buildingTransform) {
      lifeLabel.SetText(PLUS + lifeValue);
      damageLabel.SetText(PLUS + damageValue);
      rallyRangeLabel.SetText(PLUS + rallyRangeValue);
      cachedTransform.parent = buildingTransform;
      if (fsm == null) {
        PrepareFsm();
      }
      fsm.Start(RISE);
    }

    private void PrepareFsm() {
      fsm = new Fsm(FSM_NAME);
      rise = fsm.AddState(RISE);
      stay = fsm.AddState("Stay");
      FsmState fall = fsm.AddState("Fall");
      FsmState kill = fsm.AddState("Kill");

      ScaleAction growAction = new ScaleAction(rise, "WorldTime");
      // Both Rise actions run for the same 0.25 seconds and raise FINISHED, which moves the
      // machine to Stay.
      growAction.Init(cachedTransform, VectorUtils.ZERO, VectorUtils.ONE, RISE_FALL_DURATION, FINISHED);
      rise.AddAction(growAction);
      MoveAction moveInAction = new MoveAction(rise, "WorldTime");
      moveInAction.Init(cachedTransform, START_POSITION, RISE_POSITION, RISE_FALL_DURATION, FINISHED, Space.Self);
      rise.AddAction(moveInAction);

      var stayAction = new TimedWaitAction(stay, "WorldTime", FINISHED);
      stayAction.Init(STAY_DURATION);
      stay.AddAction(stayAction);

      var shrinkAction = new ScaleAction(fall, "WorldTime");
      shrinkAction.Init(cachedTransform, VectorUtils.ONE, VectorUtils.ZERO, RISE_FALL_DURATION, FINISHED);
      fall.AddAction(shrinkAction);
      MoveAction moveOutAction = new MoveAction(fall, "WorldTime");
      moveOutAction.Init(cachedTransform, RISE_POSITION, START_POSITION, RISE_FALL_DURATION, FINISHED, Space.Self);
      fall.AddAction(moveOutAction);
      // Kill has no outgoing transitions, so the machine stays there until Init starts it again.
      kill.AddAction(new FsmDelegateAction(kill, (owner) => { swarmItem.Kill(); }));

      rise.AddTransition(FINISHED, stay);
      rise.AddTransition(FORCE_END, fall);
      stay.AddTransition(FINISHED, fall);
      stay.AddTransition(FORCE_END, fall);
      fall.AddTransition(FINISHED, kill);
    }

    private void Update() {
      fsm.Update();
    }

    /// <summary>
    /// Only Rise and Stay react to FORCE_END; once Fall or Kill is running this does nothing, so
    /// the fade-out never restarts.
    /// </summary>
    public void ForceEnd() {
      FsmState currentState = fsm.GetCurrentState();
      if (currentState == rise || currentState == stay) {
        fsm.SendEvent(FORCE_END);
      }
    }
  }
}
