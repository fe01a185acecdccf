/*
 * Base class for the sound logics. Subclasses decide which clip and position a notification maps
 * to, then call the protected Play. That method requests an SfxPlayer prefab instance from the
 * PrefabManager and hands it the clip and position.
 */
using Common.Notification;
using UnityEngine;

namespace Game
{
	public abstract class PlaySfxLogicAdapter : PlaySfxLogic {

		private const string SFX_PLAYER_PREFAB = "SfxPlayer";

		private readonly PrefabManager sfxPlayerPool;

		public PlaySfxLogicAdapter(
			PrefabManager sfxPlayerPool
		) {
			this.sfxPlayerPool = sfxPlayerPool;
		}

		public abstract void Play(Notification notification);

		protected void Play(AudioClip clip, Vector3 position) {
			Assertion.AssertNotNull(clip);
			GameObject sfxPlayer = sfxPlayerPool.Request(SFX_PLAYER_PREFAB);
			SfxPlayer sfxPlayerComponent = sfxPlayer.GetComponent<SfxPlayer>();
			sfxPlayerComponent.Play(clip, position);
		}
	}

}
