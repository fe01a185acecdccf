/*
 * Listens on the global notification system for building upgrades and spawns an UpgradeInfo pop-up
 * over the upgraded building. The pop-up shows the life, damage and rally range gained between
 * Level - 1 and Level. Life and damage gains are computed both raw and through
 * UnitUpgradesResolver. A "HasUnitUpgradeQ" query for the unit's "Lifegift" or "Empower" upgrade
 * picks which of the two is shown. A "ReclaimObjects" notification kills every item the prefab
 * manager has active.
 */
using Common.Notification;
using Common.Query;
using Game;
using Game.Unit;
using UnityEngine;

namespace Game {

  public class UpgradeInfoController : MonoBehaviour, NotificationHandler {
    private const string UPGRADE_INFO_PREFAB = "UpgradeInfo";
    [SerializeField] private PrefabManager prefabManager;

	private void Awake() {
    Assertion.AssertNotNull(prefabManager);
    NotificationSystem.GetInstance().AddHandler(this);
	}

  private void OnDestroy() {
    NotificationSystem.GetInstance().RemoveHandler(this);
  }

  public string GetNotificationHandlerId() {
    return "UpgradeInfoController";
  }

  public void HandleNotification(Notification notification) {
    switch (notification.GetId()) {
      case "PlayerUpgradedBuilding": {
        DeployUpgradeInfo(notification);
        break;
      }
      case "ReclaimObjects": {
        prefabManager.KillAllActiveItems();
        break;
      }
    }
  }

  private void DeployUpgradeInfo(Notification notification) {
    // The notification must carry the building under the "Building" parameter.
    var building = notification.GetParameter<global::Building>("Building");

    var unitData = building.UnitData;
    UnitLevelData currentLevelData = unitData.GetLevelData(building.Level);
    UnitLevelData previousLevelData = unitData.GetLevelData(building.Level - 1);

    int currentLife = currentLevelData.Life;
    int previousLife = previousLevelData.Life;
    int differenceLife = currentLife - previousLife;
    int upgradedCurrentLife = UnitUpgradesResolver.ResolveUpgradedLife(currentLife);
    int upgradedPreviousLife = UnitUpgradesResolver.ResolveUpgradedLife(previousLife);
    // This is the difference of upgraded values, not an upgraded difference: if the resolver added
    // 10%, levels of 100 and 120 would give 110 and 132, a gain of 22 rather than 20.
    int upgradedDifferenceLife = upgradedCurrentLife - upgradedPreviousLife;
    int lifeInfoDifference = ResolveDifference(differenceLife, upgradedDifferenceLife, unitData.Name, "Lifegift");

    int currentDamage = currentLevelData.Damage;
    int previousDamage = previousLevelData.Damage;
    int differenceDamage = currentDamage - previousDamage;
    int upgradedCurrentDamage = UnitUpgradesResolver.ResolveUpgradedDamage(currentDamage);
    int upgradedPreviousDamage = UnitUpgradesResolver.ResolveUpgradedDamage(previousDamage);
    int upgradedDifferenceDamage = upgradedCurrentDamage - upgradedPreviousDamage;
    int damageInfoDifference = ResolveDifference(differenceDamage, upgradedDifferenceDamage, unitData.Name, "Empower");

    int currentRallyRange = building.GetRallyRange(building.Level);
    int previousRallyRange = building.GetRallyRange(building.Level - 1);
    // Rally range has no upgrade variant, so its gain is the plain difference.
    int rallyRangeInfoDifference = currentRallyRange - previousRallyRange;

    var upgradeInfoGameObject = prefabManager.Request(UPGRADE_INFO_PREFAB);
    var upgradeInfo = upgradeInfoGameObject.GetComponent<UpgradeInfo>();
    Assertion.AssertNotNull(upgradeInfo);
    upgradeInfo.Init(lifeInfoDifference, damageInfoDifference, rallyRangeInfoDifference, building.SelfTransform);
    building.SetUpgradeInfo(upgradeInfo);
  }

  /// <summary>
  /// Start opens the query, the parameters are added, and Complete returns its bool result; if the
  /// unit has the upgrade, the adjusted gain is shown, otherwise the base gain.
  /// </summary>
  private int ResolveDifference(int baseDifference, int upgradedDifference, string unitId, string upgradeId) {
    IQueryRequest query = QuerySystem.Start("HasUnitUpgradeQ");
    query.AddParameter("UnitId", unitId);
    query.AddParameter("UnitUpgradeId", upgradeId);
    bool hasUpgrade = QuerySystem.Complete<bool>();
    if (hasUpgrade) {
      return upgradedDifference;
    }
    else {
      return baseDifference;
    }
  }
}
}
