/*
 * Plays a random clip at the notification's Position or the zero vector, never repeating the
 * previous index when there is more than one clip.
 */
using System;
using Common.Notification;
using UnityEngine;

namespace Game
{

	public class PlayRandomSfx : PlaySfxLogicAdapter {

		private AudioClip[] possibleClips;

		private int previousIndex = -1;

		public PlayRandomSfx(
			PrefabManager sfxPlayerPool,
			AudioClip[] possibleClips
		) : base(sfxPlayerPool) {
			this.possibleClips = possibleClips;
			Assertion.AssertNotNull(this.possibleClips);
		}

		public override void Play(Notification notification) {
			Vector3 position = VectorUtils.ZERO;
			if (notification.HasParameter("Position")) {
				position = notification.GetParameter<Vector3>("Position");
			}
			Play(possibleClips[ResolveRandomIndex()], position);
		}

		private int ResolveRandomIndex() {
			// With one clip, the loop below could never find a different index, so it is skipped.
			if (possibleClips.Length <= 1) {
				return 0;
			}
			int index = -1;
			do {
				// Unity's Random.value can return 1.0, so with 3 clips the product 3.0 truncates
				// to 3 and is clamped to index 2.
				index = Mathf.Min((int) (UnityEngine.Random.value * possibleClips.Length), possibleClips.Length - 1);
			} while (index == previousIndex);
			previousIndex = index;
			return index;
		}
	}

}
