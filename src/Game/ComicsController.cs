/*
 * Connects UI notifications to a ComicsBehaviour: on Start it pushes an input layer and starts the
 * comics, then forwards NextComic, PreviousComic and SkipComics to the behaviour. ComicMoved and
 * LastComicReached, posted by the behaviour, update or hide the buttons, and ComicsWillLoadLevel
 * pops the input layer.
 */
using UnityEngine;
using Common.Notification;
using Game.Input;

namespace Game {

public class ComicsController : MonoBehaviour, NotificationHandler {

	[SerializeField]
	private ComicsBehaviour behaviour;
	[SerializeField]
	private string inputLayerName;
	[SerializeField]
	private int levelNumberToLoad = -1;
	[SerializeField]
	private GameObject nextButton;
	[SerializeField]
	private GameObject previousButton;
	[SerializeField]
	private GameObject skipButton;

	private void Awake() {
		Assertion.AssertNotNull(behaviour);
		Assertion.AssertNotEmpty(inputLayerName);
		// The default of -1 fails this check, so each instance must set a positive level in the
		// inspector.
		Assertion.Assert(levelNumberToLoad > 0);
		Assertion.AssertNotNull(nextButton);
		Assertion.AssertNotNull(previousButton);
		Assertion.AssertNotNull(skipButton);
		NotificationSystem.GetInstance().AddHandler(this);
	}

	private void OnDestroy() {
		NotificationSystem.GetInstance().RemoveHandler(this);
	}

	private void Start() {
		UpdateUiView();
		Open();
	}

	// NotificationHandler implementation

	public string GetNotificationHandlerId() {
		return "ComicsController";
	}

	public void HandleNotification(Notification notification) {
		string notificationId = notification.GetId();
		switch(notificationId) {
		case "NextComic":
			behaviour.MoveToNext();
			break;
		case "PreviousComic":
			behaviour.MoveToPrevious();
			break;
		case "SkipComics":
			// Buttons are hidden before skipping, since the skip leads straight to the cover fade.
			HideUi();
			behaviour.Skip();
			break;
		case "ComicMoved":
			UpdateUiView();
			break;
		case "LastComicReached":
			HideUi();
			break;
		case "ComicsWillLoadLevel":
			Close();
			break;
		}
	}

	private void Open() {
		InputLayerSystem.GetInstance().Push(inputLayerName);
		behaviour.StartComics(levelNumberToLoad);
	}

	private void Close() {
		HideUi();
		InputLayerSystem.GetInstance().Pop(inputLayerName);
	}

	private void UpdateUiView() {
		// Only the previous button follows the page position; next and skip stay as they are until
		// HideUi.
		previousButton.SetActive(behaviour.HasPrevious());
	}

	private void HideUi() {
		nextButton.SetActive(false);
		previousButton.SetActive(false);
		skipButton.SetActive(false);
	}
}

}
