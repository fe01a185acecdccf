/*
 * Gives a unit a combat-facing surface built from its Life, Unit data and local notification
 * system. It offers alive checks and unit-type tests. AttackedBy posts an "Attacked" notification
 * that carries the attacker under the "AttackedBy" parameter.
 */
using Common.Notification;
using Game.Unit;
using UnityEngine;

[RequireComponent(typeof(NotificationSystemComponent))]
public class Combat : BaseBehaviour {
  public static readonly string ATTACKED = "Attacked";
  public static readonly string ATTACKED_BY = "AttackedBy";

  private Life life;
  private NotificationSystemComponent notificationSystem;
  private Unit unit;

	// Use this for initialization
	private void Awake() {
    life = GetComponent<Life>();
    Assertion.AssertNotNull(life);
    unit = this.GetRequiredComponent<Unit>();
    notificationSystem = this.GetRequiredComponent<NotificationSystemComponent>();
	}

  public void AttackedBy(Combat attacker) {
    // A hit from an attacker that is no longer alive posts nothing.
    if (!attacker.IsAlive())
      return;

    NotificationInstance notification = NotificationInstance.Borrow(ATTACKED);
    notification.AddParameter(ATTACKED_BY, attacker);
    notificationSystem.Post(notification);
  }

  public bool IsAlive() {
    return life.IsAlive;
  }

  public bool IsRanged() {
    return unit.UnitData.Type == UnitType.RANGED;
  }

  public bool IsMelee() {
    return unit.UnitData.Type == UnitType.MELEE;
  }

  public bool IsFlyingCrawler() {
    return unit.UnitData.Type == UnitType.FLYING_CRAWLER;
  }
}
