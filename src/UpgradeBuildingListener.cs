/*
 * Carries out an upgrade when an "UpgradeBuilding" notification arrives on the
 * frequent-notification channel. It withdraws the upgrade price from the world resource bank, then
 * upgrades the building that opened the options menu.
 */
using Common.Notification;

public class UpgradeBuildingListener : UnityEngine.MonoBehaviour, NotificationHandler {
  [UnityEngine.SerializeField] private BuildingOptions buildingOptions;
  private ResourceBank worldResourceBank;

	private void Awake() {
    Assertion.AssertNotNull(buildingOptions);
    Game.FrequentNotifications.AddHandler(this);
	}

  private void OnDestroy() {
    Game.FrequentNotifications.RemoveHandler(this);
  }

  public string GetNotificationHandlerId() {
    return "UpgradeBuildingListener";
  }

  public void HandleNotification(Notification notification) {
    switch (notification.GetId()) {
      case "UpgradeBuilding": {
        // The price is read before Upgrade runs, so the cost charged is the one for the level
        // being bought; this code does not check affordability, and UpgradeButton checks it before
        // posting.
        WorldResourceBank.Withdraw(buildingOptions.OpenerBuilding.UpgradePrice);
        buildingOptions.OpenerBuilding.Upgrade();
        break;
      }
    }
  }

  /// <summary>
  /// The bank is looked up by name on first use and cached.
  /// </summary>
  private ResourceBank WorldResourceBank {
    get {
      if (worldResourceBank == null) {
        worldResourceBank = Utils.GetRequiredComponent<ResourceBank>("WorldResourceBank");
      }
      return worldResourceBank;
    }
  }
}
