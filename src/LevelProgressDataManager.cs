/*
 * Tracks the highest unlocked level. The level order comes from the XML asset and the starting
 * value from the GetMaxLevel signal. Completing the current highest level raises it by one and
 * saves it through SaveMaxLevelSignal. Other code reads the value through the GetMaxLevel query,
 * and LevelCompleted arrives through the notification system.
 */
using System;
using System.Collections;
using Velrivex.Xml;
using System.Collections.Generic;
using Common.Notification;
using Game;
using strange.extensions.mediation.impl;
using UnityEngine;
using Common.Query;
using Common.Utils;

public class LevelProgressDataManager : View, NotificationHandler
{
	private const string MAX_AVAILABLE_LEVEL = "MaxAvailableLevel";
	private const string OVERRIDE_MAX_LEVEL = "OverrideMaxLevel";
	private const string MAX_LEVEL = "MaxLevel";

	[SerializeField]
	private TextAsset levelProgressionXml;

	[SerializeField]
	private int maxLevel;
	private SimpleList<LevelProgressData> dataList;
	private int maxAvailableLevel;

	private ResultWrapper<int> maxLevelResult = new ResultWrapper<int>();

	[Inject]
	public GetMaxLevelSignal getMaxLevel { get; set; }

	[Inject]
	public SaveMaxLevelSignal saveMaxLevel { get; set; }

	private void Awake()
	{
		dataList = new SimpleList<LevelProgressData>();
		Parse();

		maxAvailableLevel = GameVariablesComponent.GetInstance().GetAsInt(MAX_AVAILABLE_LEVEL);

		StartCoroutine(GetMaxLevel());
		RegisterQueryResolvers();
		NotificationSystem.GetInstance().AddHandler(this);
	}

	private void OnDestroy()
	{
		NotificationSystem.GetInstance().RemoveHandler(this);
		RemoveQueryResolvers();
	}

	private void RegisterQueryResolvers()
	{
		QuerySystem.RegisterResolver("GetMaxLevel",
		                             (IQueryRequest request, IMutableQueryResult result) => {
			result.Set(MaxLevel);
		});
	}

	private void RemoveQueryResolvers()
	{
		QuerySystem.RemoveResolver("GetMaxLevel");
	}

	private IEnumerator GetMaxLevel()
	{
		// Injected properties may not be set yet during Awake, so the coroutine waits frame by
		// frame until getMaxLevel is present.
		while (getMaxLevel == null) {
			yield return null;
		}

		getMaxLevel.Dispatch(maxLevelResult);
		// The value is read right after Dispatch, so the signal's listener must fill the wrapper
		// before it returns; values below 1 become 1.
		maxLevel = maxLevelResult.Value;
		if (maxLevel < 1) {
			maxLevel = 1;
		}

		// This runs after the clamp, so when OverrideMaxLevel is on, MaxLevel from game variables
		// replaces the loaded value; the MaxLevel property still reports 1 for anything at or
		// below 0.
		LoadFromGameVariables();
	}

	private void GetMaxLevelForWeb()
	{
		maxLevel = 1;
		LoadFromGameVariables();

		if (maxLevel < 1) {
			maxLevel = 1;
		}
	}

	private void Parse()
	{
		dataList.Clear();

		AgXmlReader agReader = new AgXmlReader();
		AgXmlNode rootNode = agReader.Read(levelProgressionXml.text);
		AgXmlNode mainNode = rootNode.FindFirstNodeInChildren("LevelProgression");

		// Only Level children are kept, in document order; that order defines the level numbers
		// that ResolveLevelNumber returns.
		foreach (AgXmlNode node in mainNode.Children) {
			if ("Level".Equals(node.TagName)) {
				string levelName = node.GetAttribute("name");
				Assertion.AssertNotEmpty(levelName);
				dataList.Add(new LevelProgressData(levelName));
			}
		}
	}

	private void LoadFromGameVariables()
	{
		if (GameVariablesComponent.GetInstance().GetAsBool(OVERRIDE_MAX_LEVEL)) {
			maxLevel = GameVariablesComponent.GetInstance().GetAsInt(MAX_LEVEL);
		}
	}

	public int MaxLevel {
		get {
			if (maxLevel <= 0) {
				return 1;
			}
			return maxLevel;
		}
	}

	public string GetNotificationHandlerId()
	{
		// used to communicate with the NOtificationSystem
		return "LevelProgressDataManager";
	}

	public void HandleNotification(Notification notification)
	{
		string id = notification.GetId();

		switch (id) {
			case "LevelCompleted": {
				UpdateMaxLevel(notification);
				break;
			}
		}
	}

	private void UpdateMaxLevel(Notification notification)
	{
		string levelId = notification.GetParameter<string>("LevelName");
		Assertion.AssertNotEmpty(levelId);

		int levelNumber = ResolveLevelNumber(levelId);

		// Only finishing the current highest level unlocks the next: with levels A, B, C and
		// maxLevel 2, completing B gives 3 and saves it, while replaying A changes nothing.
		if (maxLevel == levelNumber) {
			maxLevel++;
			saveMaxLevel.Dispatch(maxLevel);
		}
	}

	private int ResolveLevelNumber(string levelName)
	{
		for (int i = 0; i < dataList.Count; i++) {
			LevelProgressData data = dataList[i];
			if (data.LevelId.Equals(levelName)) {
				// Numbers are 1-based positions in the parsed list; an unknown name fails the
				// assertion and returns -1.
				return i + 1;
			}
		}

		Assertion.Assert(false, "Can't find level " + levelName);
		return -1;
	}

	public int MaxAvailableLevel {
		get {
			return maxAvailableLevel;
		}
	}
}
