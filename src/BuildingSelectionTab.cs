using UnityEngine;
using Common.Notification;

/// <summary>
/// A tab that locates on the left side of the building selection window.
/// </summary>
public class BuildingSelectionTab : MonoBehaviour {

	/// <summary>
	/// The id of this tab.
	/// </summary>
	[SerializeField]
	private string tabId;

	/// <summary>
	/// The building selection tab menager which this tab belongs to.
	/// </summary>
	[SerializeField]
	private BuildingSelectionTabManager tabManager;

	/// <summary>
	/// The root game object of the item which corresponds to this tab.
	/// </summary>
	[SerializeField]
	private GameObject item;

	[SerializeField]
	private UISprite background;

	private void Awake() {
		Assertion.AssertNotEmpty(tabId);
		Assertion.AssertNotNull(tabManager);
		Assertion.AssertNotNull(item);
		Assertion.AssertNotNull(background);
	}

	/// <summary>
	/// The click sound is posted before selecting, including when the tab is already selected.
	/// </summary>
	private void OnClick() {
		NotificationSystem.GetInstance().Post("ButtonClicked");
		tabManager.SelectTab(tabId);
	}

	/// <summary>
	/// Gets the id of this tab.
	/// </summary>
	public string TabId {
		get {
			return tabId;
		}
	}

	/// <summary>
	/// The selected tab is fully opaque and shows its item group.
	/// </summary>
	public void MarkAsSelected() {
		background.alpha = 1f;
		item.SetActiveRecursively(true);
	}

	/// <summary>
	/// Unselected tabs are half transparent and hide their items.
	/// </summary>
	public void UnmarkAsSelected() {
		background.alpha = 0.5f;
		item.SetActiveRecursively(false);
	}
}
