using Common.Notification;
using Game.Input;
using UnityEngine;

/// <summary>
/// A GUI component opened through <c>OpenBuildingSelection</c> and closed through <c>CloseBuildingSelection</c>.
/// 
/// It keeps the empty slot that opened it and marks its building selectors as available or locked.
/// 
/// When opened it pauses the game and broadcasts <c>BuildingSelectionOpened</c>; when closed it resumes the game.
/// </summary>
public class BuildingSelection : MonoBehaviour, NotificationHandler {

	/// <summary>
	/// Subscribers listen for this id on this object's own notification system, and the tab manager
	/// switches on it.
	/// </summary>
	public const string NOTIF_OPENED = "BuildingSelectionOpened";

	public static readonly string LAYER_NAME = "BuildingSelectionInputLayer";

	[SerializeField]
	private BuildingAvailability buildingAvailability;

	/// <summary>
	/// The root UI object for this GUI element, what should be turned off and on. It must not cause any problems when
	/// in an inactive state (e.g., no Start method calls can be done before this is active).
	/// </summary>
	[SerializeField]
	private GameObject uiRoot;
	
	/// <summary>
	/// The buildingSelectors of this building selection menu.
	/// </summary>
	[SerializeField]
	private BuildingSelector[] selectors;

	/// <summary>
	/// The game object that did the open request.
	/// </summary>
	private GameObject emptySlotOpener;
	
	/// <summary>
	/// The notification system on this object, for broadcast notifications.
	/// </summary>
	private NotificationSystemComponent ownNotificationSystem;
	
	/// <summary>
	/// Initialization method.
	/// </summary>
	private void Start() {
		Assertion.AssertNotNull(buildingAvailability);
		Assertion.AssertNotNull(uiRoot);
		
		// Hidden at start so the menu stays closed until an open request arrives.
		uiRoot.SetActive(false);
		
		// Opened events go out on this object's own system, so listeners must subscribe here
		// rather than on the global instance.
		ownNotificationSystem = GetComponent<NotificationSystemComponent>();
		Assertion.AssertNotNull(ownNotificationSystem);
		
		// Register to notifications.
		NotificationSystem.GetInstance().AddHandler(this);
	}
	
	/// <summary>
	/// Destroy callback.
	/// </summary>
	private void OnDestroy() {
		NotificationSystem.GetInstance().RemoveHandler(this);
	}

	/// <summary>
	/// Method from NotificationHandler interface. Returns a id for this class.
	/// </summary>
	public string GetNotificationHandlerId() {
		return "BuildingSelection";
	}
	
	/// <summary>
	/// Method from NotificationHandler interface. Handles incoming notifications.
	/// </summary>
	public void HandleNotification(Notification notification) {
		switch (notification.GetId()) {
			// Open request.
			case "OpenBuildingSelection":
				// Pause game while this menu is opened.
				NotificationSystem.GetInstance().Post("PauseGame");
				
				// Create an input layer on top of the stack and enable the menu.
				InputLayerSystem.GetInstance().Push(LAYER_NAME);
				// The input layer is pushed before the UI shows, so Close can find it on top and
				// pop it.
				uiRoot.SetActive(true);
				
				// Get the target slot.
				emptySlotOpener = (GameObject) notification.GetParameter("EmptySlot");
				
				// Broadcast opened event.
				ownNotificationSystem.Post(NOTIF_OPENED);
				break;
			
			// Close request.
			case "CloseBuildingSelection":
				Close();
				break;
			
			// Close request due to level load.
			case "LevelLoaded":
				Close();
				// Availability is refreshed on every level load, after any open menu is closed and
				// play resumed.
				UpdateSelectorsDueToAvailability();
				break;
		}
	}
	
	/// <summary>
	/// Closes the menu and brings back the last input layer.
	/// It only works if the menu is the top most layer.
	/// </summary>
	private void Close() {
		// Close checks the top layer, so a repeated or unmatched close request never pops another
		// layer or posts an extra resume.
		if (!InputLayerSystem.GetInstance().TopLayer().Equals(BuildingSelection.LAYER_NAME)) {
			// If this isn't the top layer, then the building selection menu isn't open and does not need
			// to be closed.
			return;
		}
		
		// Clearing the opener means EmptySlotOpener is null whenever the menu is closed.
		emptySlotOpener = null;
		uiRoot.SetActive(false);
		
		InputLayerSystem.GetInstance().Pop(BuildingSelection.LAYER_NAME);
		NotificationSystem.GetInstance().Post("ResumeGame");
	}
	
	/// <summary>
	/// Returns the slot that opened this menu.
	/// </summary>
	public GameObject EmptySlotOpener {
		get {
			return emptySlotOpener;
		}
	}
	
	/// <summary>
	/// Updates all selectors due to the current availability.
	/// </summary>
	private void UpdateSelectorsDueToAvailability() {
		// Each selector is either available or locked; an empty selectors array changes nothing.
		for (int i = 0; i < selectors.Length; i++) {
			if (buildingAvailability.IsAvailable(selectors[i].BuildingId)) {
				selectors[i].MarkAsAvailable();
			} else {
				selectors[i].MarkAsLocked();
			}
		}
	}
}
