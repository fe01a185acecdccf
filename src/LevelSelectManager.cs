using System.Collections;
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

	// The music fades out over this time before the screen changes, as the comics' cover does.
	private const float FADE_DURATION = 0.5f;

	// True while a chosen level's screen fades out; no other level is taken meanwhile.
	private bool fadingOut;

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
			StartCoroutine(AfterFade(delegate { NotificationSystem.GetInstance().Post("LevelSelectOpened"); }));
		}
	}

	/// <summary>
	/// Levels above the max level are locked, so choosing one does nothing. Comics play only the
	/// first time their level is chosen.
	/// </summary>
	public void SelectLevel(int levelNumber)
	{
		if (fadingOut || levelNumber > QuerySystem.Query<int>("GetMaxLevel")) {
			return;
		}

		if (levelComics != null && levelNumber <= levelComics.Length && levelComics[levelNumber - 1] != null) {
			GameObject comics = levelComics[levelNumber - 1];
			levelComics[levelNumber - 1] = null;
			comics.SetActive(true);
			return;
		}

		fadingOut = true;
		NotificationSystem.GetInstance().Post("FadeOutToGamePlayStarted");
		StartCoroutine(AfterFade(delegate { fadingOut = false; LoadLevel(levelNumber); }));
	}

	private void LoadLevel(int levelNumber)
	{
		NotificationInstance instance = NotificationSystem.GetInstance().Start("SetCurrentLevel");
		instance.AddParameter("LevelNumber", levelNumber);
		NotificationSystem.GetInstance().Post(instance);
		NotificationSystem.GetInstance().Post("RequestLoadLevel");
	}

	private IEnumerator AfterFade(System.Action then)
	{
		CountdownTimer timer = new CountdownTimer(FADE_DURATION, "SystemTime");
		while (!timer.HasElapsed()) {
			yield return null;
			timer.Update();
		}
		then();
	}
}
