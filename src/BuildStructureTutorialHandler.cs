/*
 * Shows and hides a tutorial object when two notifications arrive, and keeps the game paused with
 * input routed to a tutorial layer while the object is visible. Awake makes the object inactive
 * and registers it as a handler. Open pauses, pushes the input layer and then activates. Close
 * undoes those three steps in reverse order.
 */
using Common.Notification;
using Game.Input;
using UnityEngine;

/// <summary>
///     Handler for tutorial sequence that handles building structures.
/// </summary>
public class BuildStructureTutorialHandler : MonoBehaviour, NotificationHandler {
    private const string INPUT_LAYER_NAME = "TutorialInputLayer";

    void Awake() {
        gameObject.SetActiveRecursively(false);
        NotificationSystem.GetInstance().AddHandler(this);
    }

    void OnDestroy() {
        NotificationSystem.GetInstance().RemoveHandler(this);
    }

    public string GetNotificationHandlerId() {
        return "BuildStructureTutorialHandler";
    }

    public void HandleNotification(Notification notification) {
        switch (notification.GetId()) {
            case "OpenBuildStructureTutorial":
                Open();
                break;
            case "CloseBuildStructureTutorial":
                Close();
                break;
        }
    }

    private void Open() {
        NotificationSystem.GetInstance().Post("PauseGame");
        InputLayerSystem.GetInstance().Push(INPUT_LAYER_NAME);
        gameObject.SetActiveRecursively(true);
    }

    private void Close() {
        gameObject.SetActiveRecursively(false);
        // Pop takes the same layer name that Open pushed, so a close is expected to follow a
        // matching open.
        InputLayerSystem.GetInstance().Pop(INPUT_LAYER_NAME);
        NotificationSystem.GetInstance().Post("ResumeGame");
    }
}
