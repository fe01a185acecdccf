/*
 * Turns frequent game notifications into slow and freeze effects on units, taking effect objects
 * from two pools and handing each the shared view prefab manager. The component registers with
 * Game.FrequentNotifications in Awake and unregisters in OnDestroy, so it only reacts while alive,
 * and its Update advances both pools once per frame. A repeat slow is refreshed in place, while a
 * repeat freeze is ignored.
 */
using Common.Notification;
using Game.StatusEffect;
using UnityEngine;

public class UnitStatusEffectManager : MonoBehaviour, NotificationHandler {

	[SerializeField]
	private PrefabManager statusEffectViewManager;

	/// <summary>
	/// Fallbacks used when a slow notification omits the matching parameter; for example, a
	/// FrostProjectileImpact carrying only SlowDuration 2 gives a 2-second slow with speed penalty
	/// 3 and attack rate penalty 0.1.
	/// </summary>
	private const float DEFAULT_SLOW_DURATION = 5.0f;
	private const int DEFAULT_SPEED_PENALTY = 3;
	private const float DEFAULT_ATTACK_RATE_PENALTY = 0.1f;

	private UnitStatusEffectPool<SlowStatusEffect> slowPool = new UnitStatusEffectPool<SlowStatusEffect>();
	private UnitStatusEffectPool<FreezeStatusEffect> freezePool = new UnitStatusEffectPool<FreezeStatusEffect>();

	void Awake() {
		Assertion.AssertNotNull(this.statusEffectViewManager);

		Game.FrequentNotifications.AddHandler(this);
	}

	void OnDestroy() {
		Game.FrequentNotifications.RemoveHandler(this);
	}

	void Update() {
		this.slowPool.Update();
		this.freezePool.Update();
	}
	
	public string GetNotificationHandlerId() {
		return "UnitStatusEffectManager";
	}
	
	public void HandleNotification(Notification notification) {
		switch (notification.GetId()) {
			case "FrostProjectileImpact":
			case "FrostProjectileCriticalImpact":
			case "SlowCrawler":
				this.SlowTarget(notification);
				break;
			case "FreezeCrawler":
				this.FreezeCrawler(notification);
				break;
			case "ReclaimObjects":
				// Only the views held by the prefab manager are killed here; neither pool is
				// touched.
				this.statusEffectViewManager.KillAllActiveItems();
				break;
		}
	}

	private void SlowTarget(Notification notification) {
		var unit = notification.GetParameter<Unit>("UnitObject");
		if (unit.IsDead) {
			return;
		}

		var slowDuration = DEFAULT_SLOW_DURATION;
		if (notification.HasParameter("SlowDuration")) {
			slowDuration = notification.GetParameter<float>("SlowDuration");
		}
		var slowSpeedPenalty = DEFAULT_SPEED_PENALTY;
		if (notification.HasParameter("SlowSpeedPenalty")) {
			slowSpeedPenalty = notification.GetParameter<int>("SlowSpeedPenalty");
		}
		var slowAttackRatePenalty = DEFAULT_ATTACK_RATE_PENALTY;
		if (notification.HasParameter("SlowAttackRatePenalty")) {
			slowAttackRatePenalty = notification.GetParameter<float>("SlowAttackRatePenalty");
		}

		// Slow is looked up by name, so this path adds a new effect only when none exists; a
		// repeat hit re-initialises the existing one with the new values instead of stacking
		// another.
		var existingStatusEffect = unit.GetStatusEffect("Slow");
		if (existingStatusEffect == null) {
			var slowStatusEffect = this.slowPool.Request();
			slowStatusEffect.Init(this.statusEffectViewManager, slowDuration, slowSpeedPenalty, slowAttackRatePenalty);
			unit.AddStatusEffect(slowStatusEffect);
			return;
		}
		// The cast assumes any effect named Slow is a SlowStatusEffect; an effect of another type
		// under that name would throw InvalidCastException.
		var slowEffect = (SlowStatusEffect) existingStatusEffect;
		slowEffect.Init(this.statusEffectViewManager, slowDuration, slowSpeedPenalty, slowAttackRatePenalty);

		// Forcefully restart the status effect
		existingStatusEffect.Start(unit.gameObject);
	}

	private void FreezeCrawler(Notification notification) {
		var crawler = notification.GetParameter<Crawler>("CrawlerObject");
		if (crawler.IsDead) {
			return;
		}

		var existingStatusEffect = crawler.GetStatusEffect("Freeze");
		if (existingStatusEffect != null) {
			// No stacking freeze effects
			return;
		}
		var freezeStatusEffect = this.freezePool.Request();
		freezeStatusEffect.Init(this.statusEffectViewManager);
		crawler.AddStatusEffect(freezeStatusEffect);
	}
}
