/*
 * Slows a unit for effectTime seconds. Init supplies the VFX pool and the penalties. Start resets
 * the countdown and attaches a frost particle effect and tint, and Update ends the effect when the
 * timer elapses. While active, it lowers speed and attack rate, but never below fixed floors.
 */
using Common;
using UnityEngine;
using Common.Notification;
using Common.Fsm;
using Common.Fsm.Action;
using Game;

public class SlowStatusEffect : UnitStatusEffectAdapter {
  public const string NAME = "Slow";
  private static readonly Color SLOWED_COLOR = Common.ColorUtils.NewColor(87, 88, 255, 255);
  private const string SLOWED_FROST_VFX = "SlowedFrost";

  private float effectTime;
  private int speedPenalty;
  private float attackRatePenalty;

  private readonly CountdownTimer timer;
  private PrefabManager vfxManager;

  private SwarmItem vfxSwarmItem;
  private Unit unit;

  public SlowStatusEffect() : base(NAME) {
    // Start replaces this 1-second duration with effectTime.
    timer = new CountdownTimer(1f, "WorldTime");
  }

  public void Init(PrefabManager vfxManager,
    float effectTime, int speedPenalty, float attackRatePenalty) {
    this.vfxManager = vfxManager;
    this.effectTime = effectTime;
    this.speedPenalty = speedPenalty;
    this.attackRatePenalty = attackRatePenalty;
  }

  public override float ResolveAttackRate(float rawAttackRate) {
    float penaltied = rawAttackRate - attackRatePenalty;
    // Attack rate never drops below 0.1: 0.5 with a 0.6 penalty gives -0.1, which is clamped to
    // 0.1.
    if (penaltied < 0.1f) {
      penaltied = 0.1f;
    }
    return penaltied;
  }

  public override int ResolveSpeed(int rawSpeed) {
    // A unit already at 0 stays at 0; any moving unit keeps at least 1, e.g. speed 3 with penalty
    // 5 gives 1.
    if (rawSpeed == 0) {
      return 0;
    }

    int penaltied = rawSpeed - speedPenalty;
    if (penaltied < 1) {
      penaltied = 1;
    }
    return penaltied;
  }

  public override void Start(GameObject unitGameObject) {
    Reset();
    timer.Reset(effectTime);
    PrepareRenderedEffect(unitGameObject);
  }

  private void PrepareRenderedEffect(GameObject unitGameObject) {
    // If a VFX is already attached, the method returns before unit is reassigned, so a restart
    // only resets the timer.
    if (vfxSwarmItem != null) {
      return;
    }

    GameObject vfxObject = vfxManager.Request(SLOWED_FROST_VFX);
    vfxSwarmItem = vfxObject.GetComponent<SwarmItem>();
    unit = unitGameObject.GetComponent<Unit>();
    Vector3 position = unit.PhysicalCenter;
    position.z += -0.25f;
    vfxObject.transform.position = position;
    // Parenting to the unit makes the frost follow it as it moves.
    vfxObject.transform.parent = unit.transform;
    Utils.ShowObject(vfxObject, true);

    ParticleSystem particleSystem = vfxObject.GetComponent<ParticleSystem>();
    particleSystem.Play();
    unit.View.Tint(SLOWED_COLOR);
  }

  public override void Update() {
    timer.Update();
    if (timer.HasElapsed()) {
      MarkAsFinished();
      return;
    }
  }

  public override void MarkAsFinished() {
    // These assertions mean MarkAsFinished expects an earlier Start; the white tint is restored
    // before the base call.
    Assertion.AssertNotNull(vfxSwarmItem);
    vfxSwarmItem.Kill();
    vfxSwarmItem = null;

    Assertion.AssertNotNull(unit);
    unit.View.Tint(Common.ColorUtils.WHITE);
    unit = null;

    base.MarkAsFinished();
  }
}
