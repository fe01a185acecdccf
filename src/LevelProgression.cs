using System.Collections;
using UnityEngine;
using Velrivex.Xml;
using Common.Utils;
using Common.Notification;
using Common.Query;
using Common.Time;
using Game;
using Game.Level;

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

	// Seconds of world time the warning shows before each wave set.
	private const float WARNING_TIME = 3f;

	// The wave runner: crawlers out and not yet dead or home, and whether the last wave is out.
	private bool wavesRunning;
	private bool lastWaveOut;
	private int crawlersLeft;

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
		FrequentNotifications.AddHandler(this);
	}

	private void OnDestroy()
	{
		NotificationSystem.GetInstance().RemoveHandler(this);
		FrequentNotifications.RemoveHandler(this);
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
			case "StartWavesRequested":
				if (!wavesRunning) {
					wavesRunning = true;
					NotificationSystem.GetInstance().Post("WavesStarted");
					StartCoroutine(RunWaves());
				}
				break;
			case "CrawlerInstantiated":
				++crawlersLeft;
				break;
			case "CrawlerDied":
			case "CrawlerReachedGoal":
				--crawlersLeft;
				StartCoroutine(CheckLevelCompleted());
				break;
			case "LevelFailed":
				StopWaves();
				break;
			case "RestartLevel":
				ReclaimObjects();
				StartCoroutine(LoadLevel());
				break;
			case "MoveToNextLevel":
				// The last level of the list stays current.
				if (currentLevelNumber < levelNames.Count) {
					++currentLevelNumber;
				}
				break;
			case "RequestOpenLevelSelect":
				NotificationSystem.GetInstance().Post("FadeOutToLevelSelectStarted");
				ReclaimObjects();
				NotificationSystem.GetInstance().Post("OpenLevelSelect");
				break;
		}
	}

	private IEnumerator LoadLevel()
	{
		levelData.ParseLevel(GetCurrentLevel());
		NotificationSystem.GetInstance().Post(FrequentNotifications.LEVEL_LOADED);
		FrequentNotifications.Post(FrequentNotifications.LEVEL_LOADED);
		// After LevelLoaded, which brings back what a previous level's OnLoad turned off.
		levelData.PostOnLoadNotifications();

		// The level starts once every LevelLoaded handler has had its frame.
		yield return null;
		levelData.PostOnStartNotifications();
		NotificationSystem.GetInstance().Post("LevelStarted");
	}

	/// <summary>
	/// Each wave set shows its warning, then sends its spawns side by side, each a crawler every interval of
	/// world time; the sets run in order.
	/// </summary>
	private IEnumerator RunWaves()
	{
		TimeReference worldTime = TimeReferencePool.GetInstance().Get("WorldTime");
		UnitManager unitManager = Utils.GetRequiredComponent<UnitManager>("UnitManager");
		foreach (WaveSet waveSet in levelData.Waves) {
			FrequentNotifications.Post(FrequentNotifications.LEVEL_WARNING_STARTED);
			for (float t = 0; t < WARNING_TIME; t += worldTime.DeltaTime) {
				yield return null;
			}
			FrequentNotifications.Post(FrequentNotifications.LEVEL_WARNING_ENDED);

			int[] sent = new int[waveSet.SpawnCount];
			float[] wait = new float[waveSet.SpawnCount];
			for (bool pending = true; pending; ) {
				pending = false;
				for (int i = 0; i < waveSet.SpawnCount; i++) {
					WaveSet.Spawn spawn = waveSet.GetSpawnAt(i);
					if (sent[i] == spawn.Count) {
						continue;
					}
					pending = true;
					wait[i] -= worldTime.DeltaTime;
					if (wait[i] <= 0) {
						SpawnCrawler(unitManager, spawn);
						++sent[i];
						wait[i] += spawn.Interval;
					}
				}
				if (pending) {
					yield return null;
				}
			}
		}
		lastWaveOut = true;
		StartCoroutine(CheckLevelCompleted());
	}

	private void SpawnCrawler(UnitManager unitManager, WaveSet.Spawn spawn)
	{
		GameObject crawlerObject = unitManager.Request(spawn.UnitId);
		crawlerObject.GetComponent<Crawler>().Init(spawn.StartGroup, spawn.GoalGroup);
		NotificationInstance notification = FrequentNotifications.Start(FrequentNotifications.CRAWLER_INSTANTIATED);
		notification.AddParameter("CrawlerObject", crawlerObject);
		FrequentNotifications.Post(notification);
	}

	/// <summary>
	/// Checks a frame later, once every listener has heard of the last crawler (a last hit may fail the level).
	/// </summary>
	private IEnumerator CheckLevelCompleted()
	{
		yield return null;
		if (!wavesRunning || !lastWaveOut || crawlersLeft > 0) {
			yield break;
		}
		StopWaves();
		NotificationInstance notification = NotificationSystem.GetInstance().Start("LevelCompleted");
		notification.AddParameter("LevelName", GetCurrentLevel());
		NotificationSystem.GetInstance().Post(notification);
	}

	private void StopWaves()
	{
		StopAllCoroutines();
		wavesRunning = false;
		lastWaveOut = false;
		crawlersLeft = 0;
	}

	/// <summary>
	/// Every pooled object of the level goes back to its pool; the listeners hear it on both channels.
	/// </summary>
	private void ReclaimObjects()
	{
		StopWaves();
		NotificationSystem.GetInstance().Post(FrequentNotifications.RECLAIM_OBJECTS);
		FrequentNotifications.Post(FrequentNotifications.RECLAIM_OBJECTS);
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
