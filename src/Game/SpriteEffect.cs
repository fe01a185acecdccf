/*
 * Plays the named tk2d clip on Init, and Update deactivates the animator's object whenever that
 * clip is not playing. The clip is looked up once and cached on the first Init.
 */
using UnityEngine;

namespace Game {
	public class SpriteEffect : Effect {
		
		[SerializeField]
		private tk2dSpriteAnimator animator;

		[SerializeField]
		private string clipName;
		private tk2dSpriteAnimationClip clip;

		public override void Init(Vector3 position, Transform parent) {
			Assertion.AssertNotNull(animator);
			Assertion.AssertNotEmpty(clipName);
			if (clip == null) {
				clip = animator.GetClipByName(clipName);
			}
			animator.gameObject.SetActive(true);
			// Stopping before Play makes the clip start again from the beginning even if it is
			// still running.
			animator.Stop();
			animator.Play(clipName);
		}

		void Update() {
			if (!animator.IsPlaying(clip)) {
				animator.gameObject.SetActive(false);
			}
		}
	}
}
