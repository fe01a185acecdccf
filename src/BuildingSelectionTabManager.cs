using System.Collections.Generic;
using UnityEngine;
using Common.Notification;

/// <summary>
/// The manager for the tabs in the building selection menu.
/// </summary>
public class BuildingSelectionTabManager : NotificationHandlerComponent {

	/// <summary>
	/// The building selection tabs containing this manager.
	/// </summary>
	[SerializeField]
	private BuildingSelectionTab[] tabs;

	[SerializeField]
	private UIGrid grid;

	/// <summary>
	/// The grid's transform is taken in Awake, so it is not serialized.
	/// </summary>
	private Transform enableTransform;

	[SerializeField]
	private Transform disableTransform;

	private List<Transform> enabledList = new List<Transform>();

	/// <summary>
	/// The currently selected tab.
	/// </summary>
	private string currentlySelectedTab;

	/// <summary>
	/// Initialization method.
	/// </summary>
	private void Awake() {
		// The first tab becomes the default selection, so at least one tab is required.
		Assertion.Assert(tabs.Length > 0, "There's should be at least 1 tab.");
		Assertion.AssertNotNull(grid);
		Assertion.AssertNotNull(disableTransform);

		enableTransform = grid.transform;
		SelectTab(tabs[0].TabId);
	}

	/// <summary>
	/// Selectes the corresponding tab in the list.
	/// </summary>
	/// <param name="tabId">The id of the tab.</param>
	public void SelectTab(string tabId) {
		Assertion.AssertNotEmpty(tabId, "tabId");

		// The choice is remembered so it can be applied again on the next open.
		currentlySelectedTab = tabId;

		// Every other tab is unmarked, so only one item group stays active; an id matching no tab
		// hides them all.
		foreach (BuildingSelectionTab tab in tabs) {
			if (tabId.Equals(tab.TabId)) {
				tab.MarkAsSelected();
			} else {
				tab.UnmarkAsSelected();
			}
		}
	}

	/// <summary>
	/// Method from NotificationHandler interface. Returns the id of the handler.
	/// </summary>
	public override string GetNotificationHandlerId() {
		return "BuildingSelectionTabManager";
	}

	/// <summary>
	/// Method from NotificationHandler interface. Handles incoming notifications.
	/// </summary>
	public override void HandleNotification(Notification notification) {
		switch (notification.GetId()) {
			// Show and hide items only when the menu is opened. 
			case BuildingSelection.NOTIF_OPENED:
				// The item objects are inactive while the menu is closed, so the stored tab is
				// applied again each time the menu opens.
				SelectTab(currentlySelectedTab);
			break;
		}
	}
}
