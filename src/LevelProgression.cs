using System.Collections;
using UnityEngine;
using Velrivex.Xml;
using Common.Utils;
using Common.Notification;
using Common.Query;
using Game;

/// <summary>
/// Keeps the current level and loads it on request: the level data is parsed, LevelLoaded goes out
/// on both channels, and a frame later the level starts.
/// </summary>
public class LevelProgression : MonoBehaviour, NotificationHandler
{
	[SerializeField]
	private TextAsset levelProgressionXml;

	private LevelData levelData;

	// Level names in the order of the progression list; level 1 is the first.
	private SimpleList<string> levelNames = new SimpleList<string>();

	private int currentLevelNumber = 1;

	private void Awake()
	{
		levelData = GetComponent<LevelData>();
		Assertion.AssertNotNull(levelData);
		Parse();

		QuerySystem.RegisterResolver("GetCurrentLevel", (IQueryRequest request, IMutableQueryResult result) => {
			result.Set(GetCurrentLevel());
		});
		QuerySystem.RegisterResolver("GetCurrentLevelNumber", (IQueryRequest request, IMutableQueryResult result) => {
			result.Set(currentLevelNumber);
		});
		NotificationSystem.GetInstance().AddHandler(this);
	}

	private void OnDestroy()
	{
		NotificationSystem.GetInstance().RemoveHandler(this);
		QuerySystem.RemoveResolver("GetCurrentLevel");
		QuerySystem.RemoveResolver("GetCurrentLevelNumber");
	}

	private void Parse()
	{
		AgXmlNode mainNode = new AgXmlReader().Read(levelProgressionXml.text).FindFirstNodeInChildren("LevelProgression");
		foreach (AgXmlNode node in mainNode.Children) {
			if ("Level".Equals(node.TagName)) {
				levelNames.Add(node.GetAttribute("name"));
			}
		}
	}

	public string GetNotificationHandlerId()
	{
		return "LevelProgression";
	}

	public void HandleNotification(Notification notification)
	{
		switch (notification.GetId()) {
			case "SetCurrentLevel":
				int levelNumber = notification.GetParameter<int>("LevelNumber");
				Assertion.Assert(0 < levelNumber && levelNumber <= levelNames.Count, "No level " + levelNumber);
				currentLevelNumber = levelNumber;
				break;
			case "RequestLoadLevel":
				StartCoroutine(LoadLevel());
				break;
		}
	}

	private IEnumerator LoadLevel()
	{
		levelData.ParseLevel(GetCurrentLevel());
		levelData.PostOnLoadNotifications();
		NotificationSystem.GetInstance().Post(FrequentNotifications.LEVEL_LOADED);
		FrequentNotifications.Post(FrequentNotifications.LEVEL_LOADED);

		// The level starts once every LevelLoaded handler has had its frame.
		yield return null;
		levelData.PostOnStartNotifications();
		NotificationSystem.GetInstance().Post("LevelStarted");
	}

	public int CurrentLevelNumber
	{
		get {
			return currentLevelNumber;
		}
	}

	public string GetCurrentLevel()
	{
		return levelNames[currentLevelNumber - 1];
	}
}
