/*
 * On PauseGame, freezes world time, all tk2d sprite animation and the particles under the
 * EffectsManager; on ResumeGame, undoes all three.
 */
using UnityEngine;

using Common.Notification;

public class GamePauseManager : MonoBehaviour, NotificationHandler {

	[SerializeField]
	private TimeReferenceManager timeReferenceManager;

	[SerializeField]
	private EffectsManager effectsManager;

	private void Awake() {
		Assertion.AssertNotNull(timeReferenceManager);
		Assertion.AssertNotNull(effectsManager);
		NotificationSystem.GetInstance().AddHandler(this);
	}

	void OnDestroy() {
		NotificationSystem.GetInstance().RemoveHandler(this);
	}

	public string GetNotificationHandlerId() {
		return "GamePauseManager";
	}

	public void HandleNotification(Notification notification) {
		switch(notification.GetId()) {
			case "PauseGame":
				Pause();
				break;
			case "ResumeGame":
				Resume();
				break;
		}
	}

	private void Pause() {
		timeReferenceManager.PauseWorld();
		PauseAnimatedSprites();
		effectsManager.Pause();
	}

	private void PauseAnimatedSprites() {
		// g_Paused is a static flag, so it affects every tk2dSpriteAnimator, not only those under
		// this object.
		tk2dSpriteAnimator.g_Paused = true;
	}

	private void Resume() {
		timeReferenceManager.ResumeWorld();
		ResumeAnimatedSprites();
		effectsManager.Resume();
	}

	private void ResumeAnimatedSprites() {
		tk2dSpriteAnimator.g_Paused = false;
	}
}
