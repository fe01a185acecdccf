/*
 * Turns gameplay notifications into visual effects. Awake builds a table from notification id to
 * prefab name and subscribes to Game.FrequentNotifications. Each notification is then either a
 * reclaim request or is looked up in that table. A matched notification supplies a "Position" and
 * an optional "TransformParent". ActivateEffect requests the prefab from the sibling
 * PrefabManager, resets its TimedKill and hands the position and parent to its Effect. Pause and
 * Resume act on the particle systems under this object and are called by GamePauseManager.
 */
using System.Collections.Generic;
using UnityEngine;

using Common.Debug;
using Common.Notification;

[RequireComponent(typeof(PrefabManager))]
public class EffectsManager : MonoBehaviour, NotificationHandler {

	private PrefabManager prefabManager;

	private Dictionary<string, string> notificationEffectMap;

	void Awake() {
		prefabManager = GetComponent<PrefabManager>();
		Assertion.AssertNotNull(prefabManager);

		notificationEffectMap = new Dictionary<string, string>();
		// The table is filled before the handler is registered on the next line, so it is already
		// complete by the time notifications can reach this object.
		PopulateNotificationEffectMapping();

		Game.FrequentNotifications.AddHandler(this);
	}

	void OnDestroy() {
		Game.FrequentNotifications.RemoveHandler(this);
	}

	/// <summary>
	/// The requested object must carry both a TimedKill and an Effect. Its TimedKill is reset
	/// before Effect.Init positions and starts it.
	/// </summary>
	private void ActivateEffect(string name, Vector3 position, Transform parent) {
		GameObject effectObject = prefabManager.Request(name, position, Quaternion.identity);
		TimedKill timedKill = effectObject.GetComponent<TimedKill>();
		Assertion.AssertNotNull(timedKill);
		timedKill.Reset();

		Effect effect = effectObject.GetComponent<Effect>();
		Assertion.AssertNotNull(effect);
		effect.Init(position, parent);
	}

	public string GetNotificationHandlerId() {
		return "EffectsManager";
	}

	public void HandleNotification(Notification notification) {
		switch (notification.GetId()) {
			case "ReclaimObjects":
				Reclaim();
				break;
			// Every id other than ReclaimObjects goes to DeployEffect, which returns without doing
			// anything when the id is not in the table.
			default:
				DeployEffect(notification);
				break;
		}
	}

	private void DeployEffect(Notification notification) {
		if (!notificationEffectMap.ContainsKey(notification.GetId())) {
			return;
		}
		// Mapped notifications must carry "Position". "TransformParent" is optional and stays null
		// when it is absent; ParticleSystemEffect, for example, then places the effect in world
		// space.
		Vector3 position = notification.GetParameter<Vector3>("Position");
		Transform parent = null;
		if (notification.HasParameter("TransformParent")) {
			parent = notification.GetParameter<Transform>("TransformParent");
		}
		ActivateEffect( notificationEffectMap[notification.GetId()], position, parent);
	}

	/// <summary>
	/// Several ids can share one prefab: FrostProjectileCriticalImpact and RequestFreezeEffect both
	/// map to HitEffectFrostCritical. Assignment goes through the indexer, so a key written twice
	/// keeps its last value.
	/// </summary>
	private void PopulateNotificationEffectMapping() {
		notificationEffectMap["UnitDied"] = "DiePuff";
		notificationEffectMap["DefenderMeleeAttacked"] = "HitEffectBlueSmall";
		notificationEffectMap["DefenderMeleeAttackedCritical"] = "HitEffectCritical";
		notificationEffectMap["DefenderSparkMageAttacked"] = "HitEffectElectricity";
		notificationEffectMap["DefenderSparkMageCritical"] = "HitEffectElectricityCritical";
		notificationEffectMap["DefenderChaosMageAttacked"] = "HitEffectDarkExplosion";
		notificationEffectMap["DefenderChaosMageCritical"] = "HitEffectDarkExplosionCritical";
		notificationEffectMap["DefenderStormKnightAttacked"] = "HitEffectMeleeElectric";
		notificationEffectMap["DefenderStormKnightCritical"] = "HitEffectMeleeElectricCritical";
		notificationEffectMap["FireProjectileImpact"] = "HitEffectSpriteExplosion";
		notificationEffectMap["FireProjectileCriticalImpact"] = "HitEffectSpriteExplosionCritical";
		notificationEffectMap["FrostProjectileImpact"] = "HitEffectFrost";
		notificationEffectMap["FrostProjectileCriticalImpact"] = "HitEffectFrostCritical";
		notificationEffectMap["RequestFreezeEffect"] = "HitEffectFrostCritical";
		notificationEffectMap["Flying1ProjectileImpact"] = "HitEffectFlying1";
		notificationEffectMap["Flying2ProjectileImpact"] = "HitEffectFlying2";
		notificationEffectMap["Flying3ProjectileImpact"] = "HitEffectFlying3";
		notificationEffectMap["Flying4ProjectileImpact"] = "HitEffectFlying4Sprite";
		notificationEffectMap["CrawlerAttacked"] = "HitEffectRedSmall";
		notificationEffectMap["DamageAllEffectCrawler"] = "SmallExplosion";
		notificationEffectMap["RequestShockEffect"] = "Shock";
		notificationEffectMap["RequestChillEffect"] = "Chill";
		notificationEffectMap["RequestHealEffect"] = "HealVfx";
		notificationEffectMap["RequestHealAreaEffect"] = "HealAreaVfx";
		notificationEffectMap["RequestUpgradeEffect"] = "UpgradeVfx";
		notificationEffectMap["DestroyerAttacked"] = "HitEffectDestroyerMelee";
		notificationEffectMap["DestroyerAttackedRanged"] = "HitEffectDestroyerRanged";
		notificationEffectMap["DestroyerDied"] = "RedSkull";
	}

	private void Reclaim() {
		prefabManager.KillAllActiveItems();
	}

	public void Pause() {
		// Passing false leaves out inactive children, so particle systems on disabled objects are
		// neither paused nor resumed.
		ParticleSystem[] list = GetComponentsInChildren<ParticleSystem>(false);
		for (int index = 0; index < list.Length; index++) {
			list[index].Pause();
		}
	}

	public void Resume() {
		ParticleSystem[] list = GetComponentsInChildren<ParticleSystem>(false);
		for (int index = 0; index < list.Length; index++) {
			// Play continues a paused system. It also starts any stopped system that sits on an
			// active child.
			list[index].Play();
		}
	}

}
