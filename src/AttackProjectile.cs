/*
 * Moves a pooled projectile from a start point to a target unit on an eased-in flight, then
 * reports the hit and returns itself to the pool. Awake builds a three-state machine once
 * (MoveToTarget, Impact, Kill). Each Init call resets the flight timer and restarts that machine,
 * so one instance can be reused for many shots. While the projectile moves, the target position is
 * re-read each frame until the target dies, and the impact notification carries the damage given
 * to Init.
 */
using Common.Fsm;
using Common.Fsm.Action;
using Common.Math;
using Game;
using UnityEngine;
using Common.Notification;

public class AttackProjectile : BaseBehaviour
{
	private const string MOVE_TO_TARGET = "MoveToTarget";
	private const string FINISHED = "Finished";

	[SerializeField]
	private float velocity;

	[SerializeField]
	private ParticleSystem view;

	private Unit targetUnit;
	[SerializeField]
	private Life targetLife;
	private int damage;
	private string notificationOnImpact;

	/// <summary>
	/// Set in Init to 0.02 below the start z; SetPosition applies it to every placement, so the
	/// projectile keeps one depth for the whole flight.
	/// </summary>
	private float zPos;
	private Transform targetTransform;

	[SerializeField]
	private float waitTimeAfterImpact = 1f;

	private SwarmItem swarmItem;

	private CountdownTimer moveTimer;
	private Fsm fsm;

	private Vector2 startPosition = new Vector2();
	private Vector2 targetPosition = new Vector2();
	private Vector3 pos3d = new Vector3();

	private void Awake()
	{
		Assertion.Assert(velocity > 0f);
		Assertion.Assert(Comparison.TolerantGreaterThanOrEquals(waitTimeAfterImpact, 0f));

		swarmItem = GetComponent<SwarmItem>();

		PrepareFsm();
	}

	private void PrepareFsm()
	{
		fsm = new Fsm(gameObject.name + ".AttackProjectile");

		FsmState moveToTarget = fsm.AddState(MOVE_TO_TARGET);
		FsmState impact = fsm.AddState("Impact");
		FsmState kill = fsm.AddState("Kill");

		moveToTarget.AddAction(new FsmDelegateAction(moveToTarget, null, MoveToTargetUpdate, null));
		impact.AddAction(new FsmDelegateAction(impact, owner => {
			SetPosition(targetPosition);
			if (view != null) {
				view.Stop();
			}
			PostNotificationOnImpact();
		}));
		// After the impact actions, this waits waitTimeAfterImpact seconds on the WorldTime clock
		// and then sends FINISHED, which moves to Kill; the delay is read only once, here in
		// Awake.
		TimedWaitAction wait = new TimedWaitAction(impact, "WorldTime", FINISHED);
		wait.Init(waitTimeAfterImpact);
		impact.AddAction(wait);
		kill.AddAction(new FsmDelegateAction(kill, owner => {
			swarmItem.Kill();
		}));

		moveToTarget.AddTransition(FINISHED, impact);
		impact.AddTransition(FINISHED, kill);
	}

	private void MoveToTargetUpdate(FsmState owner)
	{
		moveTimer.Update();

		ResolveTargetPosition();

		if (moveTimer.HasElapsed()) {
			owner.SendEvent(FINISHED);
		} else {
			float ratio = moveTimer.GetRatio();
			// Squaring the ratio eases the motion in: with a 2 second flight, at 1 second the
			// ratio is 0.5 and the projectile sits a quarter of the way along.
			Vector2 pos = Vector2.Lerp(startPosition, targetPosition, ratio * ratio);
			SetPosition(pos);
		}
	}

	public void Init(Vector3 startPosition, Transform targetTransform, Unit targetUnit,
	                 int damage, string notificationOnImpact)
	{
		this.targetUnit = targetUnit;
		targetLife = targetUnit.GetComponent<Life>();
		Assertion.AssertNotNull(targetLife);

		this.damage = damage;
		this.notificationOnImpact = notificationOnImpact;
		Assertion.AssertNotEmpty(this.notificationOnImpact);

		this.startPosition.x = startPosition.x;
		this.startPosition.y = startPosition.y;
		zPos = startPosition.z - 0.02f;
		this.targetTransform = targetTransform;

		targetPosition.x = this.targetTransform.position.x;
		targetPosition.y = this.targetTransform.position.y;

		// Duration is flat distance over velocity: 6 units at velocity 3 gives 2 seconds, and a
		// start on the target gives 0.
		float duration = (targetPosition - this.startPosition).magnitude / velocity;
		PrepareTimer(duration);

		if (view != null) {
			view.Stop();
			view.Clear();
			view.Play();
		}
		fsm.Start(MOVE_TO_TARGET);
	}

	private void PrepareTimer(float duration)
	{
		// The timer is created on first use and reset on every later Init, so a pooled instance
		// keeps reusing one timer.
		if (moveTimer == null) {
			moveTimer = new CountdownTimer(1f, "WorldTime");
		}

		moveTimer.Reset(duration);
	}

	private void Update()
	{
		fsm.Update();
	}

	private void PostNotificationOnImpact()
	{
		NotificationInstance notification = FrequentNotifications.Start(notificationOnImpact);

		Vector3 impactPoint = new Vector3(targetPosition.x, targetPosition.y, 0f);
		notification.AddParameter("Position", impactPoint);

		IntVector2 targetTilePos = targetUnit.SelfTileTransform.TilePosition;
		notification.AddParameter("TilePosition", targetTilePos);

		// damage, according to attacker's definition
		notification.AddParameter("Damage", damage);

		// projectile impact only affects to the target
		notification.AddParameter("UnitObject", targetUnit);

		FrequentNotifications.Post(notification);
	}

	private void ResolveTargetPosition()
	{
		// Once the target dies its transform is no longer read, so the projectile finishes its
		// flight at the last position seen.
		if (targetLife.IsDead) {
			// keep reference
			return;
		}

		targetPosition.x = targetTransform.position.x;
		targetPosition.y = targetTransform.position.y;
	}

	private void SetPosition(Vector2 pos)
	{
		pos3d.x = pos.x;
		pos3d.y = pos.y;
		pos3d.z = zPos;
		SelfTransform.position = pos3d;
	}
}
