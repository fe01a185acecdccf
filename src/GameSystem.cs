/*
 * Posts GameStarted one frame after Awake and quits the application when a QuitGame notification
 * arrives.
 */
using System.Collections;
using Facebook;
using UnityEngine;

using Common.Notification;
using Common.Debug;
using Common.Logger;

using Game.Rewarded;

public class GameSystem : MonoBehaviour, NotificationHandler {
    private void Awake() {
        NotificationSystem.GetInstance().AddHandler(this);
        StartCoroutine(PostGameStarted());
    }

	void OnDestroy() {
		NotificationSystem.GetInstance().RemoveHandler(this);
	}

    private IEnumerator PostGameStarted() {
        // Waiting a frame means the handlers that register in the Awake of objects loaded with
        // this one are already in place when GameStarted is posted.
        yield return 0;
        NotificationSystem.GetInstance().Post("GameStarted");
    }

	public string GetNotificationHandlerId() {
		return "GameSystem";
	}

	public void HandleNotification(Notification notification) {
		switch(notification.GetId()) {
			case "QuitGame":
				Application.Quit();
				break;
		}
	}
}
