/*
 * Applies the full damage of flying projectile impacts to a single unit, listening to the shared
 * FrequentNotifications channel from Awake until OnDestroy.
 */
using UnityEngine;
using Common.Notification;
using Game;

public class DirectDamageHandler : MonoBehaviour, NotificationHandler {

  private void Awake() {
    FrequentNotifications.AddHandler(this);
  }

  private void OnDestroy() {
    FrequentNotifications.RemoveHandler(this);
  }

  public string GetNotificationHandlerId() {
    return "DirectDamageHandler";
  }

  public void HandleNotification(Notification notification) {
    switch (notification.GetId()) {
    case "Flying1ProjectileImpact":
    case "Flying2ProjectileImpact":
    case "Flying3ProjectileImpact":
      DealDamage(notification);
      break;
    }
  }

  /// <summary>
  /// Both parameters must be on the notification, and the whole Damage value goes to UnitObject
  /// with no falloff.
  /// </summary>
  private void DealDamage(Notification notification) {
    int damage = notification.GetParameter<int>("Damage");
    Unit unit = notification.GetParameter<Unit>("UnitObject");
    unit.TakeDamage(damage);
  }
}
