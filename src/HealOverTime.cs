/*
 * Regenerates a Life component in ticks. After StartHealing there is a 1.5-second initial wait,
 * then heals spaced 1 / healRate seconds apart. This continues until the life is full or
 * StopHealing returns the machine to Idle. This component's Update drives the timers.
 */
using Common;
using Common.Fsm;
using Common.Fsm.Action;
using UnityEngine;

public class HealOverTime : MonoBehaviour {
  private const float INITIAL_WAIT_TIME = 1.5f;

  private const string IDLE = "Idle";
  private const string START = "Start";
  private const string STOP = "Stop";
  private const string FINISHED = "Finished";

  [SerializeField]
  private Life life;

  [SerializeField]
  private float healRate = 10;

  [SerializeField]
  private float healPercentage = 0.01f;

  private Fsm fsm;
  private FsmState idle;

  private void Awake() {
    Assertion.AssertNotNull(life);
    Assertion.Assert(healRate > 0);
    Assertion.Assert(healPercentage > 0);
    PrepareFsm();
  }

  private void PrepareFsm() {
    fsm = new Fsm("HealOverTime." + gameObject.name);
    idle = fsm.AddState(IDLE);
    FsmState initialWaitState = fsm.AddState("InitialWait");
    FsmState healState = fsm.AddState("Heal");
    FsmState waitTimeIntervalState = fsm.AddState("WaitTimeInterval");

    TimedWaitAction initialWaitAction = new TimedWaitAction(
      initialWaitState, "WorldTime", FINISHED);
    initialWaitAction.Init(INITIAL_WAIT_TIME);
    initialWaitState.AddAction(initialWaitAction);

    healState.AddAction(new FsmDelegateAction(healState, (FsmState owner) => {
      if (life.IsFull) {
        owner.SendEvent(STOP);
        return;
      }
      // Each tick heals a truncated fraction of max HP: MaxHp 250 × 0.01 = 2.5 becomes 2, and with
      // that percentage any MaxHp under 100 heals 0 per tick.
      int heal = (int)(life.MaxHp * healPercentage);
      life.Heal(heal);
      owner.SendEvent(FINISHED);
    }));

    TimedWaitAction waitTimeIntervalAction = new TimedWaitAction(
      waitTimeIntervalState, "WorldTime", FINISHED);
    // The interval is fixed here in Awake, so later changes to healRate have no effect; the
    // default 10 gives 0.1 seconds, so 250 max HP heals 20 per second.
    waitTimeIntervalAction.Init(1 / healRate);
    waitTimeIntervalState.AddAction(waitTimeIntervalAction);

    idle.AddTransition(START, initialWaitState);
    initialWaitState.AddTransition(STOP, idle);
    initialWaitState.AddTransition(FINISHED, healState);
    healState.AddTransition(FINISHED, waitTimeIntervalState);
    healState.AddTransition(STOP, idle);
    waitTimeIntervalState.AddTransition(FINISHED, healState);
    waitTimeIntervalState.AddTransition(STOP, idle);
    fsm.Start(IDLE);
  }

  public void StartHealing() {
    // A call while full does nothing, and a second call while a cycle runs does not restart it.
    if (life.IsFull) {
      return;
    }

    if (fsm.GetCurrentState() == idle) {
      fsm.SendEvent(START);
    }
  }

  public void StopHealing() {
    if (fsm.GetCurrentState() != idle) {
      fsm.SendEvent(STOP);
    }
  }

  private void Update() {
    fsm.Update();
  }
}
