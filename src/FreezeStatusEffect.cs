/*
 * Stops a unit for a fixed time after a short random delay, using a four-state machine that Update
 * drives. Start binds the unit and enters the Start state, which waits up to
 * MAX_INITIAL_WAIT_DURATION. Freeze then pauses the unit view, spawns a view prefab chosen by unit
 * size and posts RequestFreezeEffect. Wait holds for FREEZE_DURATION, and Finished calls
 * MarkAsFinished, which resumes the view and releases the unit references and the spawned view.
 * While the effect runs, the Resolve overrides zero out damage, and speed too once the delay ends.
 */
using Common;
using UnityEngine;
using Common.Notification;
using Common.Fsm;
using Common.Fsm.Action;
using System;
using Game;

public class FreezeStatusEffect : UnitStatusEffectAdapter {
  public const string NAME = "Freeze";
  private const string STATE_START = "Start";
  private const string FINISHED = "Finished";
  private const string MARK_AS_FINISHED = "MarkAsFinish";

  public const float FREEZE_DURATION = 5f;
  public const float MAX_INITIAL_WAIT_DURATION = 0.75f;

  private const string FREEZE_VIEW_SMALL = "FreezeViewSmall";
  private const string FREEZE_VIEW_MEDIUM = "FreezeViewMedium";
  private const string FREEZE_VIEW_LARGE = "FreezeViewLarge";
  private const string FREEZE_VIEW_MONSTROUS = "FreezeViewMonstrous";

  private GameObject unitGameObject;
  private Unit unit;
  private UnitView unitView;
  private PrefabManager statusEffectViewManager;
  private SwarmItem viewSwarmItem;

  private Fsm fsm;
  private FsmState start;
  private FsmState wait;

  public FreezeStatusEffect() : base(NAME) {
    PrepareFsm();
  }

  public void Init(PrefabManager statusEffectViewManager) {
    this.statusEffectViewManager = statusEffectViewManager;
  }

  private void PrepareFsm() {
    fsm = new Fsm("FreezeStatusEffect");
    start = fsm.AddState(STATE_START);
    FsmState freeze = fsm.AddState(NAME);
    wait = fsm.AddState("Wait");
    FsmState finished = fsm.AddState(FINISHED);

    TimedWaitAction startWaitAction = new TimedWaitAction(
      start, "WorldTime", FINISHED);
    // The random delay is drawn once here in the constructor, so every Start of the same instance
    // reuses it: a Random.value of 0.4 gives 0.4 × 0.75 = 0.3 seconds.
    startWaitAction.Init(UnityEngine.Random.value * MAX_INITIAL_WAIT_DURATION);
    start.AddAction(startWaitAction);

    freeze.AddAction(new FsmDelegateAction(freeze, (FsmState owner) => {
      unitView.Pause();
      StartStatusEffectView();

      NotificationInstance freezeStarted = NotificationSystem.GetInstance().Start("RequestFreezeEffect");
      freezeStarted.AddParameter("Position", unitView.Center);
      FrequentNotifications.Post(freezeStarted);

      // Moves straight on to Wait in the same step, so Freeze only does one-off setup.
      owner.SendEvent(FINISHED);
    }));

    TimedWaitAction waitAction = new TimedWaitAction(
      wait, "WorldTime", FINISHED);
    waitAction.Init(FREEZE_DURATION);
    wait.AddAction(waitAction);

    finished.AddAction(new FsmDelegateAction(finished, (FsmState owner) => {
      MarkAsFinished();
    }));

    start.AddTransition(FINISHED, freeze);
    freeze.AddTransition(FINISHED, wait);
    wait.AddTransition(FINISHED, finished);
    // Lets a MARK_AS_FINISHED event cut the wait short; only Wait has this transition.
    wait.AddTransition(MARK_AS_FINISHED, finished);
  }

  private void StartStatusEffectView() {
    if (viewSwarmItem != null) {
      return;
    }

    Assertion.AssertNotNull(statusEffectViewManager);

    GameObject viewObject = statusEffectViewManager.Request(ResolveFreezePrefabName());
    viewSwarmItem = viewObject.GetComponent<SwarmItem>();
    Vector3 position = unitView.Center;
    // Shifts the view 0.2 along z from the unit's center, keeping x and y on the unit.
    position.z -= 0.2f;
    viewObject.transform.position = position;
    Utils.ShowObject(viewObject, true);
  }

  private string ResolveFreezePrefabName() {
    Game.Unit.UnitSize size = unit.UnitData.Size;
    if (size == Game.Unit.UnitSize.SMALL) {
      return FREEZE_VIEW_SMALL;
    } else if (size == Game.Unit.UnitSize.MEDIUM) {
      return FREEZE_VIEW_MEDIUM;
    } else if (size == Game.Unit.UnitSize.LARGE) {
      return FREEZE_VIEW_LARGE;
    } else if (size == Game.Unit.UnitSize.MONSTROUS) {
      return FREEZE_VIEW_MONSTROUS;
    }

    // An unrecognised size fails the assertion and returns null, which is then passed to Request.
    Assertion.Assert(false, "Can't identify prefab name for " + size.TextRepresentation);
    return null;
  }

  private void EndStatusEffectView() {
    if (viewSwarmItem == null) {
      return;
    }
    viewSwarmItem.Kill();
    viewSwarmItem = null;
  }

  public override void Start(GameObject unitGameObject) {
    // Only MarkAsFinished clears unitView, so a second Start requires the previous run to have
    // finished.
    Assertion.Assert(unitView == null);
    Reset();
    this.unitGameObject = unitGameObject;
    unit = this.unitGameObject.GetComponent<Unit>();
    Assertion.AssertNotNull(unit);
    unitView = unit.View;
    fsm.Start(STATE_START);
  }

  public override void MarkAsFinished() {
    base.MarkAsFinished();
    // Resume has to run before unitView is nulled on the following lines.
    unitView.Resume();
    unitGameObject = null;
    unit = null;
    unitView = null;
    EndStatusEffectView();
  }

  public override int ResolveSpeed(int rawSpeed) {
    // Speed is untouched only during the initial random delay; from the Freeze state on it is 0.
    if (fsm.GetCurrentState() == start) {
      return rawSpeed;
    }
    return 0;
  }

  public override float ResolveAttackRate(float rawAttackRate) {
    return rawAttackRate;
  }

  /// <summary>
  /// A unit under this effect deals no damage at any point, including the initial delay.
  /// </summary>
  public override int ResolveDamage(int rawDamage) {
    return 0;
  }

  public override void Update() {
    fsm.Update();
  }
}
