using UnityEngine;
using Common.Notification;
using Common.Query;

/// <summary>
/// The level select screen: a chosen level up to the max level plays its comics first, if it has
/// any, or is loaded at once.
/// </summary>
public class LevelSelectManager : MonoBehaviour, NotificationHandler
{
	// The comics object of each level (level 1 first), or null; its ComicsController plays them
	// when activated and loads the level at the end.
	[SerializeField]
	private GameObject[] levelComics;

	private void Awake()
	{
		NotificationSystem.GetInstance().AddHandler(this);
	}

	private void OnDestroy()
	{
		NotificationSystem.GetInstance().RemoveHandler(this);
	}

	public string GetNotificationHandlerId()
	{
		return "LevelSelectManager";
	}

	public void HandleNotification(Notification notification)
	{
		if ("OpenLevelSelect".Equals(notification.GetId())) {
			NotificationSystem.GetInstance().Post("LevelSelectOpened");
		}
	}

	/// <summary>
	/// Levels above the max level are locked, so choosing one does nothing. Comics play only the
	/// first time their level is chosen.
	/// </summary>
	public void SelectLevel(int levelNumber)
	{
		if (levelNumber > QuerySystem.Query<int>("GetMaxLevel")) {
			return;
		}

		if (levelComics != null && levelNumber <= levelComics.Length && levelComics[levelNumber - 1] != null) {
			GameObject comics = levelComics[levelNumber - 1];
			levelComics[levelNumber - 1] = null;
			comics.SetActive(true);
			return;
		}

		NotificationInstance instance = NotificationSystem.GetInstance().Start("SetCurrentLevel");
		instance.AddParameter("LevelNumber", levelNumber);
		NotificationSystem.GetInstance().Post(instance);
		NotificationSystem.GetInstance().Post("RequestLoadLevel");
	}
}
