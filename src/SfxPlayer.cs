using UnityEngine;

/// <summary>A pooled sound player: plays one clip at a position, then goes back to its pool when the clip ends.</summary>
[RequireComponent(typeof(AudioSource))]
public class SfxPlayer : MonoBehaviour {

	private AudioSource source;

	private CountdownTimer timer;

	private void Awake() {
		source = GetComponent<AudioSource>();
		Assertion.AssertNotNull(source);
		timer = new CountdownTimer(1, "SystemTime");
	}

	public void Play(AudioClip clip, Vector3 position) {
		transform.position = position;
		source.clip = clip;
		source.Play();
		timer.Reset(clip.length);
	}

	private void Update() {
		timer.Update();
		if (timer.HasElapsed()) {
			GetComponent<SwarmItem>().Kill();
		}
	}
}
