/*
 * Works like SpriteEffect, but first moves itself to a random point on a circle of radius
 * offsetRadius around the hit position and fixes its depth.
 */
using UnityEngine;

namespace Game {
	public class SpriteHitEffect : Effect {

		[SerializeField]
		private tk2dSpriteAnimator animator;

		[SerializeField]
		private string clipName;
		private tk2dSpriteAnimationClip clip;

		[SerializeField]
		private float offsetRadius = 0.1f;

		public override void Init(Vector3 position, Transform parent) {
			Assertion.AssertNotNull(animator);
			Assertion.AssertNotEmpty(clipName);

			/* Apply a small offset to random it */
			float angle = RandomGenerator.GetRandomRange(0, Mathf.PI * 2);
			// Example: with angle π/2 and radius 0.1, the offset is (0, 0.1).
			Vector3 offset = new Vector3();
			offset.x = Mathf.Cos(angle) * offsetRadius;
			offset.y = Mathf.Sin(angle) * offsetRadius;
			// Z is set absolutely rather than added, as in HitEffect.
			offset.z = ZLayers.END_UNIT_Z - 0.05f - position.z;

			// Adding the offset cancels position.z, so the final z is END_UNIT_Z minus 0.05
			// whatever the hit depth. The parent argument is not used.
			SelfTransform.position = position + offset;
			if (clip == null) {
				clip = animator.GetClipByName(clipName);
			}
			animator.gameObject.SetActive(true);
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
