using UnityEngine;

/// <summary>
/// Does nothing each frame.
/// </summary>
public class FullscreenDetector : MonoBehaviour {

	private bool wasFullscreen;

	void Update () {
	}
}
