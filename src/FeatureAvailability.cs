/*
 * Unlocks features as level progress grows and handles explicit building unlocks. The handler
 * registers in Awake, but the LevelProgressDataManager and BuildingAvailability it needs are
 * looked up one frame later in Prepare. Both CheckAvailability and UnlockBuilding depend on those
 * two references.
 */
using System.Collections;
using UnityEngine;

using Common.Query;
using Game.Building;
using Common.Notification;
using Game;
using Common.Debug;
using CodeStage.AntiCheat.ObscuredTypes;

public class FeatureAvailability : MonoBehaviour, NotificationHandler {

	private const int FIRE_MAGE_LEVEL_AVAILABLE = 2;

	private const string UNLOCK_FIRE_MAGE_SHOP_ITEM_ID = "M1Unlock";

	private const int UPGRADES_LEVEL_AVAILABLE = 3;
	
	private const string NEW_WARRIOR_TITLE = "New Warrior Unlocked!";

	private LevelProgressDataManager progressManager;

	private BuildingAvailability buildingAvailability;
	
	private void Awake() {
		NotificationSystem.GetInstance().AddHandler(this);
		StartCoroutine(Prepare());
	}
	
	private IEnumerator Prepare() {
		// The lookups run one frame after Awake, not in Awake itself.
		yield return null;
		progressManager = Utils.GetRequiredComponent<LevelProgressDataManager>("LevelProgressDataManager");
		buildingAvailability = Utils.GetRequiredComponent<BuildingAvailability>("BuildingPool");
	}

	void OnDestroy() {
		NotificationSystem.GetInstance().RemoveHandler(this);
	}

	public string GetNotificationHandlerId() {
		return "FeatureAvailability";
	}

	public void HandleNotification(Notification notification) {
		switch(notification.GetId()) {
			case "LevelSelectOpened":
			case "RequestCheckAvailability":
				CheckAvailability();
				break;
			case "UnlockBuilding":
				UnlockBuilding (notification);
				break;
		}
	}

	/// <summary>
	/// Example: at MaxLevel 2 with the fire mage building still locked, this posts DoPurchase with
	/// M1Unlock. The upgrades screen is posted only when MaxLevel equals exactly 3, so at 4 it is
	/// no longer posted.
	/// </summary>
	private void CheckAvailability() {	
		if (progressManager.MaxLevel >= FIRE_MAGE_LEVEL_AVAILABLE && !buildingAvailability.IsAvailable(BuildingAvailability.FIRE_MAGE_BUILDING)) {
			NotificationInstance purchase = NotificationSystem.GetInstance().Begin("DoPurchase");
			purchase.AddParameter("ShopItemId", UNLOCK_FIRE_MAGE_SHOP_ITEM_ID);
			NotificationSystem.GetInstance().Post(purchase);
		}
		if (progressManager.MaxLevel == UPGRADES_LEVEL_AVAILABLE) {
			NotificationSystem.GetInstance().Post("ShowUpgradesScreenNotification");
		}
	}

	private void UnlockBuilding(Notification notification) {
		string buildingId = notification.GetParameter<string>("BuildingId");
		bool showPrompt = notification.GetParameter<bool>("ShowPrompt");
		UnlockBuilding(buildingId, showPrompt);
	}

	/// <summary>
	/// The building is marked available before anything else. Only if a prompt is wanted does the
	/// code query GetBuildingData and post OpenNewWarrior with that building's unit id.
	/// </summary>
	private void UnlockBuilding(string buildingId, bool showUnitPrompt) {
		buildingAvailability.MarkAsAvailable(buildingId);
		if (!showUnitPrompt) {
			return;
		}
		BuildingData buildingData = null;
		IQueryRequest request = QuerySystem.Start("GetBuildingData");
		request.AddParameter("BuildingId", buildingId);
		buildingData = QuerySystem.Complete<BuildingData>();

		NotificationInstance notificationInstance = NotificationSystem.GetInstance().Begin("OpenNewWarrior");
		notificationInstance.AddParameter("UnitId", buildingData.Unit);
		notificationInstance.AddParameter("WarriorPromptTile", NEW_WARRIOR_TITLE);
		NotificationSystem.GetInstance().Post(notificationInstance);
	}

}
