/*
 * Plays sound effects in response to notifications. Awake builds two routes that draw players from
 * one pool. A dictionary holds play logic for notifications whose clip varies, picked at random or
 * from a clip map. A single mapped player covers notifications tied to one fixed clip. Awake then
 * registers with the regular and frequent notification sources, and OnDestroy removes it from
 * both. HandleNotification treats TurnOnSfx and TurnOffSfx as a mute switch and sends every other
 * notification to PlaySfx, which checks the dictionary before the mapped player.
 */
using UnityEngine;
using System.Collections.Generic;
using Common.Notification;
using Game;

public class SfxController : MonoBehaviour, NotificationHandler {
	/// <summary>
	/// Arrays for the random players; Awake asserts only that swordHitSounds is not empty.
	/// </summary>
	[SerializeField] private AudioClip[] swordHitSounds = null;
	[SerializeField] private AudioClip[] crawlerReachedGoalSounds = null;
	/// <summary>
	/// Clip maps for building creation, building upgrade, defender death and crawler death; the
	/// last three are looked up by the notification parameter named in Awake.
	/// </summary>
	[SerializeField] private AudioClipMap buildingCreationSounds = null;
	[SerializeField] private AudioClipMap buildingUpgradeSounds = null;
	[SerializeField] private AudioClipMap defenderDeathSounds = null;
	[SerializeField] private AudioClipMap crawlerDeathSounds = null;
	[SerializeField] private AudioClip criticalSwordHit = null;
	[SerializeField] private AudioClip healSound = null;
	[SerializeField] private AudioClip fireMageCast = null;
	[SerializeField] private AudioClip fireProjectileImpact = null;
	[SerializeField] private AudioClip criticalFireProjectileImpact = null;
	[SerializeField] private AudioClip frostMageCast = null;
	[SerializeField] private AudioClip frostProjectileImpact = null;
	[SerializeField] private AudioClip sparkMageCast = null;
	[SerializeField] private AudioClip sparkMageCastCritical = null;
	[SerializeField] private AudioClip chaosMageCast = null;
	[SerializeField] private AudioClip stormKnightAttack = null;
	[SerializeField] private AudioClip shockSound = null;
	[SerializeField] private AudioClip chillSound = null;
	[SerializeField] private AudioClip buttonClick = null;
	[SerializeField] private AudioClip invalid = null;
	[SerializeField] private AudioClip purchasedUpgradeSound = null;
	[SerializeField] private AudioClip purchasedShardsSound = null;
	[SerializeField] private AudioClip freezeSound = null;
	[SerializeField] private AudioClip damageAllSound = null;
	[SerializeField] private AudioClip destroyerMeleeSound = null;
	[SerializeField] private AudioClip destroyerRangedSound = null;
	[SerializeField] private AudioClip startWaveSound = null;
	[SerializeField] private AudioClip spellReadySound = null;
	/// <summary>
	/// One pool is shared by every play logic, and Awake asserts it is assigned.
	/// </summary>
	[SerializeField] private PrefabManager sfxPlayerPool = null;

	/// <summary>
	/// Mute switch, set true in Awake and changed only by TurnOnSfx and TurnOffSfx. Those two ids
	/// are still handled while muted, so sound can be turned back on.
	/// </summary>
	private bool playSfx;
	private MappedSfxPlayLogic mappedSfx;
	/// <summary>
	/// Keyed by notification id; an id found here takes precedence over mappedSfx.
	/// </summary>
	private Dictionary<string, PlaySfxLogic> playLogicMap;
	
	void Awake() {
		Assertion.Assert(this.swordHitSounds.Length > 0);
		Assertion.AssertNotNull(this.sfxPlayerPool);

		this.playSfx = true;

		this.playLogicMap = new Dictionary<string, PlaySfxLogic>();
		// Ids whose clip varies: a random pick from an array, or a lookup in a clip map by a
		// notification parameter such as BuildingId or UnitId.
		this.playLogicMap["DefenderMeleeAttacked"] = new PlayRandomSfx(this.sfxPlayerPool, this.swordHitSounds);
		this.playLogicMap["CrawlerReachedGoal"] = new PlayRandomSfx(this.sfxPlayerPool, this.crawlerReachedGoalSounds);
		this.playLogicMap["PlayerCreatedBuilding"] = new BuildingCreationSfxLogic(this.sfxPlayerPool, this.buildingCreationSounds);
		this.playLogicMap["PlayerUpgradedBuilding"] = new PlayFromClipMapByParameter(this.sfxPlayerPool, this.buildingUpgradeSounds, "BuildingId");
		this.playLogicMap["DefenderDied"] = new PlayFromClipMapByParameter(this.sfxPlayerPool, this.defenderDeathSounds, "UnitId");
		this.playLogicMap["CrawlerDied"] = new PlayFromClipMapByParameter(this.sfxPlayerPool, this.crawlerDeathSounds, "UnitId");
		
		// Fixed id-to-clip pairs. Several ids share a clip: every can't-afford case and other
		// invalid actions play invalid, and most critical mage hits reuse the normal cast, though
		// spark has its own critical clip.
		this.mappedSfx = new Game.MappedSfxPlayLogic(this.sfxPlayerPool);
		AddClipMapping("ExecuteHealPowerUp", this.healSound);
		AddClipMapping("ExecuteChillPowerUp", this.chillSound);
		AddClipMapping("ExecuteShockPowerUp", this.shockSound);
		AddClipMapping("DefenderMeleeAttackedCritical", this.criticalSwordHit);
		AddClipMapping("DefenderFireMageAttacked", this.fireMageCast);
		AddClipMapping("DefenderFireMageCritical", this.fireMageCast);
		AddClipMapping("FireProjectileImpact", this.fireProjectileImpact);
		AddClipMapping("FireProjectileCriticalImpact", this.criticalFireProjectileImpact);
		AddClipMapping("DefenderFrostMageAttacked", this.frostMageCast);
		AddClipMapping("DefenderFrostMageCritical", this.frostMageCast);
		AddClipMapping("FrostProjectileImpact", this.frostProjectileImpact);
		AddClipMapping("FrostProjectileCriticalImpact", this.frostProjectileImpact);
		AddClipMapping("DefenderSparkMageAttacked", this.sparkMageCast);
		AddClipMapping("DefenderSparkMageCritical", this.sparkMageCastCritical);
		AddClipMapping("DefenderChaosMageAttacked", this.chaosMageCast);
		AddClipMapping("DefenderChaosMageCritical", this.chaosMageCast);
		AddClipMapping("DefenderStormKnightAttacked", this.stormKnightAttack);
		AddClipMapping("DefenderStormKnightCritical", this.stormKnightAttack);
		AddClipMapping("ButtonClicked", this.buttonClick);
		AddClipMapping("TargetedPowerUpRequested", this.buttonClick);
		AddClipMapping("BuildingOptionsOpened", this.buttonClick);
		AddClipMapping("Invalid", this.invalid);
		AddClipMapping("UpgradeBuildingButCantAfford", this.invalid);
		AddClipMapping("SetRallyInvalid", this.invalid);
		AddClipMapping("PlayerCreatedBuildingButCantAfford", this.invalid);
		AddClipMapping("UsedPowerUpButStillOnCooldown", this.invalid);
		AddClipMapping("ConfirmPurchase", this.purchasedUpgradeSound);
		AddClipMapping("InAppPurchaseConfirmed", this.purchasedShardsSound);
		AddClipMapping("FreezePowerUpRequested", this.freezeSound);
		AddClipMapping("DamageAllPowerUpRequested", this.damageAllSound);
		AddClipMapping("DestroyerAttacked", this.destroyerMeleeSound);
		AddClipMapping("DestroyerAttackedRanged", this.destroyerRangedSound);
		AddClipMapping("LevelWarningStarted", this.startWaveSound);
		AddClipMapping("SpellReady", this.spellReadySound);

		// Registration comes after both routes are built, so no notification reaches
		// HandleNotification before they exist.
		NotificationSystem.GetInstance().AddHandler(this);
		FrequentNotifications.AddHandler(this);
	}
	
	/// <summary>
	/// Asserts the clip was assigned in the inspector, so an unassigned clip is caught during
	/// Awake.
	/// </summary>
	void AddClipMapping(string notifId, AudioClip clip) {
		Assertion.AssertNotNull(clip);
		this.mappedSfx.AddClipMapping(notifId, clip);
	}
	
	/// <summary>
	/// Unregisters from both sources added in Awake, so the destroyed controller receives no
	/// further notifications.
	/// </summary>
	void OnDestroy() {
		NotificationSystem.GetInstance().RemoveHandler(this);
		FrequentNotifications.RemoveHandler(this);
	}
	
	public string GetNotificationHandlerId() {
		return "SfxController";
	}
	
	public void HandleNotification(Common.Notification.Notification notification) {
		// The two switch ids only change playSfx and play nothing. For example, after TurnOffSfx,
		// a ButtonClicked plays no click until TurnOnSfx arrives.
		switch (notification.GetId()) {
			case "TurnOnSfx":
				this.playSfx = true;
				break;
			case "TurnOffSfx":
				this.playSfx = false;
				break;
			default:
				PlaySfx(notification);
				break;
		}
	}
	
	private void PlaySfx(Common.Notification.Notification notification) {
		if (!this.playSfx) {
			return;
		}
		
		// An id found in the dictionary never reaches mappedSfx; any other id is handed to
		// mappedSfx.
		if (this.playLogicMap.ContainsKey(notification.GetId())) {
			this.playLogicMap[notification.GetId()].Play(notification);
		} else {
			this.mappedSfx.Play(notification);
		}
	}
}
