/*
 * Mirrors a ResourceBank's count in a text mesh, refreshing only on ResourceCountChanged, so the
 * text stays as authored until the first such notification.
 */
using UnityEngine;

using Common.Notification;

public class TextResourceView : NotificationHandlerComponent {

	[SerializeField]
	private ResourceBank bank;

	[SerializeField]
	private tk2dTextMesh textMesh;
	
	void Awake() {
		Assertion.AssertNotNull(this.bank);
		Assertion.AssertNotNull(this.textMesh);
	}

	public override string GetNotificationHandlerId() {
		// The object name is appended so that several instances get distinct handler ids.
		return "TextResourceView." + this.gameObject.name;
	}

	public override void HandleNotification(Notification notification) {
		switch(notification.GetId()) {
			case "ResourceCountChanged":
				this.textMesh.text = this.bank.ResourceCount.ToString();
				this.textMesh.Commit();
				break;
		}
	}

}
