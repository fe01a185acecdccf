/*
 * Reacts to notifications about a failed level by showing the fail view and, on replay or
 * level-select requests, hiding it and posting the follow-up notification. Showing also closes
 * building selection, pauses the game and pushes an input layer; hiding pops that same layer, so
 * Show and Hide need to stay paired.
 */
using System;
using UnityEngine;
using Common;
using Common.Notification;
using Game;
using Game.Input;

public class LevelFailManager : MonoBehaviour, NotificationHandler {
    /// <summary>
    /// Name under which the input layer is pushed while the popup shows.
    /// </summary>
    public static readonly string LAYER_NAME = "LevelFailInputLayer";

    [SerializeField]
    private LevelFailView view;

    private void Awake() {
        Assertion.AssertNotNull(this.view);

        NotificationSystem.GetInstance().AddHandler(this);
    }

    private void OnDestroy() {
        NotificationSystem.GetInstance().RemoveHandler(this);
    }

    public String GetNotificationHandlerId() {
        return "LevelCompleteManager";
    }

    public void HandleNotification (Notification notification) {
        switch (notification.GetId()) {
        case "LevelFailed":
            {
                Show();
            }
            break;
        case "ReplayLevelRequested":
            {
                Hide();
                NotificationSystem.GetInstance().Post("RestartLevel");
            }
            break;
        case "OpenLevelSelectTapped":
            {
                OpenLevelSelectScreen();
            }
            break;
        }
    }

    private void OpenLevelSelectScreen() {
        // The level-select request is ignored unless the view is currently visible, so a tap while
        // the popup is hidden neither pops the input layer nor posts the request.
        if (!view.Root.activeInHierarchy) {
            return;
        }
        Hide();
        NotificationSystem.GetInstance().Post("RequestOpenLevelSelect");
    }

    private void Show() {
        NotificationSystem.GetInstance().Post("CloseBuildingSelection");
        NotificationSystem.GetInstance().Post("PauseGame");
        InputLayerSystem.GetInstance().Push(LAYER_NAME);

        view.StartSequence();
    }

    private void Hide() {
        view.OnClose();
        InputLayerSystem.GetInstance().Pop(LAYER_NAME);
    }
}
