using System;

using UnityEngine;

using Common.Notification;
using Common.Utils;

/// <summary>
/// Controls the behaviour of a building selector.
/// </summary>
public class BuildingSelector : MonoBehaviour, NotificationHandler {
	//==============================
	// Constants
	//==============================
	/// <summary>
	/// The resource identifier for the enabled button base sprite.
	/// </summary>
	private const string ENABLED_BUTTON_SPRITE = "GenericButtonIdleSliced";
	
	/// <summary>
	/// The resource identifier for the disabled button base sprite.
	/// </summary>
	private const string DISABLED_BUTTON_SPRITE = "GenericButtonDisabledSliced";
		
	//==============================
	// Variables
	//==============================
	/// <summary>
	/// The color for the disabled state.
	/// </summary>
	private static readonly Color DISABLED_COLOR = Color.red;

	/// <summary>
	/// The color for the locked state.
	/// </summary>
	private static readonly Color LOCKED_COLOR = Color.black;
	
	/// <summary>
	/// The color for the available state.
	/// </summary>
	private static readonly Color AVAILABLE_COLOR = Color.white;
		
	/// <summary>
	/// The color for the enabled state.
	/// </summary>
	private static readonly Color ENABLED_COLOR = new Color(0,
	                                                        0.662745f,
	                                                        0.929411f);
	
	/// <summary>
	/// Stores the building id of the building this building
	/// selector is controlling.
	/// </summary>
	[SerializeField]
	private string buildingId;

	/// <summary>
	/// Stores the text mesh that displays the price label for this
	/// building.
	/// </summary>
	[SerializeField]
	private tk2dTextMesh priceLabel;
	
	/// <summary>
	/// Stores the unit sprite to change colors depending on the resource situation.
	/// </summary>
	[SerializeField]
	private tk2dSprite unitSprite;
	
	/// <summary>
	/// Stores the sprite name of the enabled unit sprite.
	/// </summary>
	[SerializeField]
	private string enabledUnitSprite;
	
	/// <summary>
	/// Stores the sprite name of the disabled unit sprite.
	/// </summary>
	[SerializeField]
	private string disabledUnitSprite;
	
	/// <summary>
	/// Stores the sprite of the button that this selector possesses.
	/// </summary>
	[SerializeField]
	private tk2dSprite buttonSprite;
	
	/// <summary>
	/// Stores the building pool selected.
	/// </summary>
	private BuildingPool buildingPool;
	
	/// <summary>
	/// Stores the building selection.
	/// </summary>
	private BuildingSelection buildingSelection;
	
	/// <summary>
	/// Stores the world resource bank.
	/// </summary>
	private ResourceBank worldResourceBank;
	
	/// <summary>
	/// Stores the price of the building.
	/// </summary>
	private int buildPrice;
	
	/// <summary>
	/// Stores the touch processor for the current building selector.
	/// </summary>
	private BoundedTouchProcessor touchProcessor;
	
	/// <summary>
	/// Flag to indicate that this selector isn't locked.
	/// </summary>
	private bool available = true;
		
	//==============================
	// Unity interface
	//==============================
	
	/// <summary>
	/// Initialization method.
	/// </summary>
	private void Awake() {
		// The pool is looked up only when no reference is set yet, and it must exist because the
		// build price is read from it a few lines below.
		if (buildingPool == null) {
			buildingPool = Utils.GetComponent<BuildingPool>("BuildingPool");
			Assertion.AssertNotNull(buildingPool);
		}
		
		if (buildingSelection == null) {
			buildingSelection = Utils.GetComponent<BuildingSelection>("BuildingSelection");
		}
		
		Assertion.AssertNotNull(priceLabel);
		
		// The price is read once here and never again, so the label, the
		// affordability checks and the withdrawal all use this cached value.
		buildPrice = buildingPool.GetBuildPrice(buildingId);
		priceLabel.text = buildPrice.ToString();
		priceLabel.Commit();
		
		Assertion.AssertNotNull(unitSprite);
		Assertion.AssertNotEmpty(buildingId);
		touchProcessor = GetComponent<BoundedTouchProcessor>();
		Assertion.AssertNotNull(touchProcessor);
		
		Assertion.AssertNotNull(buttonSprite);
		
		// Binds to the resource event system so we can handle price changes properly (this may be modified depending on the fate of
		// the leveling system).
		NotificationSystemComponent notificationSystem = WorldResourceBank.GetComponent<NotificationSystemComponent>();
		// Price state depends on the bank's ResourceCountChanged notification, which is why this
		// handler registers on the bank's own notification system.
		notificationSystem.AddHandler(this);
		
		// This must come after touchProcessor and buildPrice are set, because enabling or
		// disabling the selector activates or deactivates the touch processor.
		UpdateStateDueToResource();
		
		touchProcessor = GetComponent<BoundedTouchProcessor>();
		
		Assertion.AssertNotNull(touchProcessor);
		Assertion.AssertNotEmpty(enabledUnitSprite);
		Assertion.AssertNotEmpty(disabledUnitSprite);

		// Taps count only when released inside the bounded area.
		touchProcessor.AddTouchReleasedInsideAction(OnClick);
	}
	
	/// <summary>
	/// Gets the world resource bank.
	/// </summary>
	/// <value>The world resource bank.</value>
	private ResourceBank WorldResourceBank {
		get {
			if (worldResourceBank == null) {
				worldResourceBank = Utils.GetRequiredComponent<ResourceBank>("WorldResourceBank");
			}
			
			return worldResourceBank;
		}
	}
	
	public void TryCreateBuilding() { OnClick(); }

	/// <summary>
	/// Triggers a creation of a new building on the tap location.
	/// </summary>
	private void OnClick() {
		// A locked selector ignores clicks regardless of the touch processor's state.
		if (!available) {
			return;
		}
		
		// The building selection must have a slot opener whenever this menu can be clicked.
		GameObject emptySlot = buildingSelection.EmptySlotOpener;
		Assertion.AssertNotNull(emptySlot);
		
		// Affordability is checked again at click time because resources may have changed since
		// the last update. If the player cannot pay, nothing is withdrawn and only the
		// can't-afford notification is posted.
		if (!WorldResourceBank.CanAfford(buildPrice)) {
			NotificationInstance instance = NotificationInstance.Borrow("PlayerCreatedBuildingButCantAfford");
			instance.AddParameter("Position", emptySlot.transform.position);
			instance.AddParameter("BuildingId", buildingId);
			NotificationSystem.GetInstance().Post(instance);
			
			return;
		}
		
		// The price is withdrawn before the building is created on the slot.
		WorldResourceBank.Withdraw(buildPrice);
		
		buildingPool.CreateBuilding(buildingId, emptySlot.GetComponent<EmptySlot>());
		
		NotificationSystem.GetInstance().Post("ButtonClicked");
		
		// The created event carries the slot position and building id. CloseBuildingSelection is
		// posted last.
		NotificationInstance createdInstance = NotificationInstance.Borrow("PlayerCreatedBuilding");
		createdInstance.AddParameter("Position", emptySlot.transform.position);
		createdInstance.AddParameter("BuildingId", buildingId);
		NotificationSystem.GetInstance().Post(createdInstance);
		
		NotificationSystem.GetInstance().Post("CloseBuildingSelection");
	}
	
	/// <summary>
	/// Returns the identifier of the notification handler.
	///
	/// A notification handler is associated to the object identifier
	/// and the script handling the notifications.
	/// </summary>
	/// <returns>The notification handler identifier.</returns>
	public string GetNotificationHandlerId() {
		// The id combines the object name with the script name. Two selectors on objects with the
		// same name would therefore share an id.
		return gameObject.name + " BuildingSelector";
	}
	
	/// <summary>
	/// Handles any incoming notification.
	/// </summary>
	/// <param name="notification">The notification.</param>
	public void HandleNotification(Common.Notification.Notification notification) {
		if ("ResourceCountChanged".Equals(notification.GetId())) {
			UpdateStateDueToResource();
		}
	}
	
	//==============================
	// Private methods
	//==============================
	/// <summary>
	/// Changes the selector state depending on the resource situation.
	/// </summary>
	private void UpdateStateDueToResource() {
		if (WorldResourceBank.CanAfford(buildPrice)) {
			EnableSelector();
		} else {
			DisableSelector();
		}
	}
	
	/// <summary>
	/// Enables building construction.
	/// </summary>
	private void EnableSelector() {
		// Resource changes never re-enable a locked selector. Only MarkAsAvailable clears the
		// lock.
		if (available) {
			priceLabel.color = ENABLED_COLOR;
			unitSprite.SetSprite(enabledUnitSprite);
			
			touchProcessor.Activate();
			
			buttonSprite.SetSprite(ENABLED_BUTTON_SPRITE);
		}
	}
	
	/// <summary>
	/// Disables building construction.
	/// </summary>
	private void DisableSelector() {
		// There is no lock guard here. Disabling applies the same red label and disabled button
		// that the locked state already uses.
		priceLabel.color = DISABLED_COLOR;
		unitSprite.SetSprite(disabledUnitSprite);
		
		touchProcessor.Deactivate();
		
		buttonSprite.SetSprite(DISABLED_BUTTON_SPRITE);
	}
	
	/// <summary>
	/// Puts this selector into locked state.
	/// </summary>
	public void MarkAsLocked() {
		available = false;
		
		// Lock changes.
		priceLabel.color = DISABLED_COLOR;
		// The price is hidden while locked. MarkAsAvailable restores it from buildPrice.
		priceLabel.text = "?";
		priceLabel.Commit();
		
		// The lock tints the unit sprite black instead of swapping it. MarkAsAvailable sets it
		// back to white.
		unitSprite.color = LOCKED_COLOR;
		touchProcessor.Deactivate();

		buttonSprite.SetSprite(DISABLED_BUTTON_SPRITE);
	}
	
	/// <summary>
	/// Unlocks the selector and makes it available.
	/// </summary>
	public void MarkAsAvailable() {
		available = true;
		
		priceLabel.color = ENABLED_COLOR;
		priceLabel.text = buildPrice.ToString();
		priceLabel.Commit();
	
		unitSprite.color = AVAILABLE_COLOR;
		
		// This settles the final look, since the enabled colour set above is wrong if the player
		// cannot afford the building.
		UpdateStateDueToResource();
	}
	
	/// <summary>
	/// Gets the building identifier.
	/// </summary>
	/// <value>
	/// The building identifier.
	/// </value>
	public string BuildingId {
		get {
			return buildingId;
		}
	}
}
