using UnityEngine;

using Common.Notification;
using Common.Utils;

/// <summary>
/// Recover building listener.
/// </summary>
public class RecoverBuildingListener : MonoBehaviour, NotificationHandler {
	//==============================
    // Variables
    //==============================
	/// <summary>
	/// The building options.
	/// </summary>
	[SerializeField]
	private BuildingOptions buildingOptions;
	
	//==============================
    // Private variables
    //==============================
	/// <summary>
	/// Stores the world resource bank.
	/// </summary>
	private ResourceBank worldResourceBank;

	//==============================
    // Unity interface
    //==============================
	/// <summary>
	/// Initialization method.
	/// </summary>
	private void Awake() {
		Assertion.AssertNotNull(buildingOptions);

		// Registration is on the frequent notification channel only, and OnDestroy removes it from
		// the same channel.
		Game.FrequentNotifications.AddHandler(this);
	}
	
	/// <summary>
	/// Releases any resource allocated by this instance.
	/// </summary>
	private void OnDestroy() {
		Game.FrequentNotifications.RemoveHandler(this);
	}

	//==============================
    // NotificationHandler interface
    //==============================
    /// <summary>
    /// Gets the notification handler identifier.
    /// </summary>
    /// <returns>
    /// The notification handler identifier.
    /// </returns>
    public string GetNotificationHandlerId() {
        return "RecoverBuildingListener";
    }
    
    /// <summary>
    /// Handles any incoming notification.
    /// </summary>
    public void HandleNotification(Common.Notification.Notification notification) {
        switch (notification.GetId()) {
			case "RecoverBuilding":
				RecoverBuilding();
				break;
		}
	}

	//==============================
    // Private methods
    //==============================
	/// <summary>
	/// Recovers the building.
	/// </summary>
	private void RecoverBuilding() {
		// This recovers whichever building opened the options. OpenerBuilding must be set whenever
		// RecoverBuilding is posted.
		Building building = buildingOptions.OpenerBuilding;
		
		building.Recover();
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
}
