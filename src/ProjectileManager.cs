/*
 * Turns attack notifications into flying projectiles. Each attack id picks a pooled prefab and the
 * id of the notification that the projectile posts on impact; normal and critical mage attacks
 * share a prefab and differ only in that impact id. DeployProjectile takes the attacker, target
 * and damage from the notification, spawns the prefab at the attacker's projectile start point,
 * and calls Init so the projectile chases the target's view center. ReclaimObjects kills every
 * active pooled item, and other ids are ignored.
 */
using Common.Math;
using Common.Notification;
using Game;
using UnityEngine;

public class ProjectileManager : MonoBehaviour, NotificationHandler
{
	private const string FIRE_PROJECTILE = "FireProjectile";
	private const string FROST_PROJECTILE = "FrostProjectile";
	private const string FLYING_1_PROJECTILE = "Flying1Projectile";
	private const string FLYING_2_PROJECTILE = "Flying2Projectile";
	private const string FLYING_3_PROJECTILE = "Flying3Projectile";
	private const string FLYING_4_PROJECTILE = "Flying4Projectile";

	[SerializeField]
	private PrefabManager pool;

	private void Awake()
	{
		// Registers on FrequentNotifications, the channel that the attack ids arrive on; OnDestroy
		// unregisters.
		FrequentNotifications.AddHandler(this);
	}

	private void OnDestroy()
	{
		FrequentNotifications.RemoveHandler(this);
	}

	public string GetNotificationHandlerId()
	{
		return "ProjectileManager";
	}

	public void HandleNotification(Notification notification)
	{
		string id = notification.GetId();
		switch (id) {
			case "DefenderFireMageAttacked": {
				DeployProjectile(notification, FIRE_PROJECTILE, "FireProjectileImpact");
				break;
			}
			case "DefenderFireMageCritical": {
				DeployProjectile(notification, FIRE_PROJECTILE, "FireProjectileCriticalImpact");
				break;
			}

			case "DefenderFrostMageAttacked": {
				DeployProjectile(notification, FROST_PROJECTILE, "FrostProjectileImpact");
				break;
			}
			case "DefenderFrostMageCritical": {
				DeployProjectile(notification, FROST_PROJECTILE, "FrostProjectileCriticalImpact");
				break;
			}

			case "Flying1Attacked": {
				DeployProjectile(notification, FLYING_1_PROJECTILE, "Flying1ProjectileImpact");
				break;
			}

			case "Flying2Attacked": {
				DeployProjectile(notification, FLYING_2_PROJECTILE, "Flying2ProjectileImpact");
				break;
			}

			case "Flying3Attacked": {
				DeployProjectile(notification, FLYING_3_PROJECTILE, "Flying3ProjectileImpact");
				break;
			}

			case "Flying4Attacked": {
				DeployProjectile(notification, FLYING_4_PROJECTILE, "Flying4ProjectileImpact");
				break;
			}

			case "ReclaimObjects": {
				Reclaim();
				break;
			}
		}
	}

	private void DeployProjectile(Notification notification, string projectilePrefab,
	                              string notifOnImpact)
	{
		Unit attackerUnit = notification.GetParameter<Unit>("AttackerUnit");
		Vector3 projectileStartPos = attackerUnit.View.ResolveProjectileStartPosition();

		Unit targetUnit = notification.GetParameter<Unit>("TargetUnit");

		// The same start position goes to the pool and to Init, because Init computes the flight
		// from the position it receives.
		GameObject instance = pool.Request(projectilePrefab, projectileStartPos, Quaternion.identity);

		AttackProjectile projectile = instance.GetComponent<AttackProjectile>();
		Assertion.AssertNotNull(projectile);

		int damage = notification.GetParameter<int>("Damage");
		// Damage is passed through unchanged; the projectile repeats it in its impact
		// notification, together with the target unit.
		projectile.Init(projectileStartPos, targetUnit.ViewCenterTransform, targetUnit,
		                damage, notifOnImpact);
	}

	private void Reclaim()
	{
		pool.KillAllActiveItems();
	}
}
