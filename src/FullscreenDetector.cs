using UnityEngine;

/// <summary>
/// Posts ResolutionChanged when the game enters or leaves fullscreen.
/// </summary>
public class FullscreenDetector : MonoBehaviour {

	private bool wasFullscreen;

	void Update () {
		if (wasFullscreen != Screen.fullScreen) {
			wasFullscreen = Screen.fullScreen;
			Common.Notification.NotificationSystem.GetInstance().Post("ResolutionChanged");
		}
	}
}
