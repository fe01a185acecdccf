/*
 * The pause menu. PauseTapped posts PauseGame and opens the menu one frame later. CloseGameMenu
 * closes it and posts ResumeGame, and ResetLevel closes it and posts RestartLevel.
 * OpenLevelSelectTapped acts only while the menu is visible. The menu UI is hidden in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Common.Notification;
using Common.Debug;
using Common.Localization;
using Game.Input;

public class GameMenu : MonoBehaviour, Common.Notification.NotificationHandler {
	public static readonly string LAYER_NAME = "GameMenuInputLayer";

	[SerializeField]
	private GameObject uiRoot;

	private void Awake() {
		NotificationSystem.GetInstance().AddHandler(this);
	}

	private void Start() {
		Assertion.AssertNotNull(uiRoot);
		uiRoot.SetActive(false);
	}

	void OnDestroy () {
		NotificationSystem.GetInstance().RemoveHandler(this);
	}

	public string GetNotificationHandlerId() {
		return "GameMenu";
	}

	public void HandleNotification(Notification notification) {
		switch (notification.GetId()) {
			case "PauseTapped":
				NotificationSystem.GetInstance().Post("PauseGame");
				StartCoroutine(OpenGameMenu());
				break;
			case "CloseGameMenu":
				CloseGameMenu();	
				NotificationSystem.GetInstance().Post("ResumeGame");
				break;
			case "ResetLevel":
				CloseGameMenu();
				NotificationSystem.GetInstance().Post("RestartLevel");
				break;
			case "OpenLevelSelectTapped":
				OpenLevelSelectScreen();
				break;
		}
	}

	private void OpenLevelSelectScreen() {
		// Requests are ignored while the menu is not showing.
		if (!uiRoot.activeInHierarchy) {
			return;
		}
		CloseGameMenu();
		NotificationSystem.GetInstance().Post("RequestOpenLevelSelect");
	}

	private IEnumerator OpenGameMenu() {
		// The layer push and the UI activation happen one frame after the tap, so PauseGame has
		// already been posted before the menu takes input.
		yield return null;
		InputLayerSystem.GetInstance().Push(LAYER_NAME);
		uiRoot.SetActive(true);
	}

	/// <summary>
	/// Shared by close, reset and level select, so every one of those paths pops the menu's input
	/// layer.
	/// </summary>
	private void CloseGameMenu() {
		InputLayerSystem.GetInstance().Pop(LAYER_NAME);
		uiRoot.SetActive(false);
	}
}
