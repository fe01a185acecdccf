using UnityEngine;

using Common.Notification;
using Common.Utils;

/// <summary>
/// Empty slot implementation of the selection system.
///
/// This component is a wrapper around a tap listener to dispatch
/// the selection open event. 
/// </summary>
public class EmptySlot : MonoBehaviour {
	//==============================
    // Variables
    //==============================
	/// <summary>
	/// Indicates that the slot can still be tapped.
	/// </summary>
	private bool activated = true;

	//==============================
    // Unity interface
    //==============================
	/// <summary>
	/// Registers itself as a listener.
	/// </summary>
	private void Start() {
		BoundedTapProcessor delegator = GetComponent<BoundedTapProcessor>();
		
		// The slot requires a bounded tap processor on the same object.
		Assertion.AssertNotNull(delegator);
		
		delegator.AddOnTapRoutine(OnTap);
	}

	//==============================
    // Private methods
    //==============================
	/// <summary>
	/// Routine to send the notification to open the
	/// selection system component.
	/// </summary>
	private void OnTap() {
		// Taps on a deactivated slot post nothing.
		if (!activated) {
			return;
		}
		
		NotificationInstance instance = NotificationInstance.Borrow("OpenBuildingSelection");
		// The slot's own GameObject is passed so the receiver knows which slot opened the
		// selection.
		instance.AddParameter("EmptySlot", gameObject);
		
		NotificationSystem.GetInstance().Post(instance);
	}
	
	/// <summary>
	/// Activates this instance.
	/// </summary>
	public void Activate() {
		activated = true;

		// The flag and the object's active state always change together.
		gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Deactivates this instance.
	/// </summary>
	public void Deactivate() {
		activated = false;

		gameObject.SetActive(false);
	}

	//==============================
    // Public interface
    //==============================
	/// <summary>
	/// Determines whether this <see cref="EmptySlot"/> is activated.
	/// </summary>
	/// <value>
	/// A boolean value indicating whether this <see cref="EmptySlot"/> is activated.
	/// </value>
	public bool Activated {
		get {
			return activated;
		}
	}
}
