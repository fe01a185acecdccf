/*
 * Shows the assigned ResourceBank's count in a text mesh. Awake writes the current value at once,
 * then registers with the NotificationSystemComponent on this object so that each
 * ResourceCountChanged rewrites the text.
 */
using UnityEngine;

using Common.Notification;

//Default resource view for World - might differ per level in future
public class WorldResourceView : MonoBehaviour, NotificationHandler {

	[SerializeField]
	private ResourceBank bank;

	[SerializeField]
	private tk2dTextMesh textMesh;
	
	void Awake() {
		Assertion.AssertNotNull(this.bank);
		Assertion.AssertNotNull(this.textMesh);
		UpdateText();

		// A NotificationSystemComponent must sit on this same GameObject; otherwise the assertion
		// fails.
		NotificationSystemComponent notificationSystem = GetComponent<NotificationSystemComponent>();
		Assertion.AssertNotNull(notificationSystem);
		notificationSystem.AddHandler(this);
	}

	private void UpdateText() {
		this.textMesh.text = this.bank.ResourceCount.ToString();
		this.textMesh.Commit();
	}

	public string GetNotificationHandlerId() {
		return "WorldResourceView";
	}

	public void HandleNotification(Notification notification) {
		switch(notification.GetId()) {
			case "ResourceCountChanged":
				UpdateText();
				break;
		}
	}

}
