/*
 * Drives the upgrade button in the building options menu. A tap released inside the button, or a
 * call to TryUpgrade, checks the building's max level and the price. It then posts ButtonClicked,
 * CloseBuildingOptions and UpgradeBuilding, and whoever handles UpgradeBuilding carries out the
 * purchase. When the menu opens or world resources change, the button is recolored and shows
 * either the price or "MAX".
 */
using Common.Notification;
using UnityEngine;

public class UpgradeButton : NotificationHandlerComponent {
  [SerializeField] private BuildingOptions buildingOptions;
  [SerializeField] private tk2dSprite frontSprite;
  [SerializeField] private tk2dSprite borderSprite;
  [SerializeField] private string enabledBorderSprite;
  [SerializeField] private string disabledBorderSprite;
  [SerializeField] private tk2dTextMesh textMesh;
  [SerializeField] private Color enableColor;
  [SerializeField] private Color disableColor;
  [SerializeField] private Color enabledIconColor = Color.white;
  [SerializeField] private Color disabledIconColor = Color.gray;
  [SerializeField] private tk2dSprite iconSprite;
  [SerializeField] private ChangeSpriteColorOnBoundedTouch changeColor;

  private ResourceBank worldResourceBank;

	private void Awake() {
    Assertion.AssertNotNull(buildingOptions);
    Assertion.AssertNotNull(frontSprite);
    Assertion.AssertNotNull(borderSprite);
    Assertion.AssertNotNull(textMesh);
    Assertion.AssertNotEmpty(enabledBorderSprite);
    Assertion.AssertNotEmpty(disabledBorderSprite);
    Assertion.AssertNotNull(changeColor);
    Assertion.AssertNotNull(iconSprite);

    BoundedTouchProcessor processor = GetComponent<BoundedTouchProcessor>();
    // Requires a BoundedTouchProcessor on the same object, since the tap routine is registered
    // with it here.
    processor.AddTouchReleasedInsideAction(new BoundedTouchProcessor.Routine(OnTap));
    Game.FrequentNotifications.AddHandler(this);
	}

  private void OnDestroy() {
    Game.FrequentNotifications.RemoveHandler(this);
  }

  public void TryUpgrade() { OnTap(); }

  private void OnTap() {
    if (buildingOptions.OpenerBuilding.IsMaxLevel()) {
      return;
    }
    // Affordability must be checked here, because UpgradeBuildingListener withdraws the price
    // without checking; an unaffordable tap posts only UpgradeBuildingButCantAfford.
    if (!WorldResourceBank.CanAfford(buildingOptions.OpenerBuilding.UpgradePrice)) {
      Game.FrequentNotifications.Post("UpgradeBuildingButCantAfford");
      return;
    }
    Game.FrequentNotifications.Post("ButtonClicked");
    Game.FrequentNotifications.Post("CloseBuildingOptions");
    Game.FrequentNotifications.Post("UpgradeBuilding");
  }

  public override string GetNotificationHandlerId() {
    return gameObject.name + " UpgradeButton";
  }

  public override void HandleNotification(Notification notification) {
    switch (notification.GetId()) {
      case "BuildingOptionsOpened":
      case "WorldResourceChanged": {
        UpdateText();
        break;
      }
    }
  }

  private void UpdateText() {
    // The menu may have no opener building yet, and then the button is left unchanged.
    if (buildingOptions.OpenerBuilding == null) {
      return;
    }

    int price = buildingOptions.OpenerBuilding.UpgradePrice;
    // The button is enabled only when the price is affordable and the building is below max level,
    // so a max-level building shows disabled colors even when the bank could pay.
    if (WorldResourceBank.CanAfford(price) && !buildingOptions.OpenerBuilding.IsMaxLevel()) {
      frontSprite.color = enableColor;
      iconSprite.color = enabledIconColor;
      borderSprite.SetSprite(enabledBorderSprite);
      changeColor.Activated = true;
    }
    else {
      frontSprite.color = disableColor;
      iconSprite.color = disabledIconColor;
      borderSprite.SetSprite(disabledBorderSprite);
      changeColor.Activated = false;
    }
    if (buildingOptions.OpenerBuilding.IsMaxLevel()) {
      textMesh.text = "MAX";
    }
    else {
      textMesh.text = price.ToString();
    }
    // Commit applies the new text to the tk2d text mesh.
    textMesh.Commit();
  }

  /// <summary>
  /// Looked up by name on first use and cached.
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
