/*
 * Moves the master playlist volume toward a target over a duration. The start volume is read when
 * the state is entered, so the fade begins from whatever level is current. Once the timer elapses,
 * the target is set again on every update, and no event is sent.
 */
using Common.Fsm;
using UnityEngine;

namespace Game
{
	public class SetPlaylistMasterVolumeByDuration : FsmActionAdapter {

		private CountdownTimer timer;

		private float startVolume;

		private float targetVolume;

		private float duration;

		public SetPlaylistMasterVolumeByDuration(FsmState owner, string timeReferenceName) : base (owner) {
			timer = new CountdownTimer(1f, timeReferenceName);
		}

		public void Init(float targetVolume, float duration) {
			this.targetVolume = targetVolume;
			this.duration = duration;
		}

		public override void OnEnter() {
			startVolume = MasterAudio.PlaylistMasterVolume;
			timer.Reset(duration);
		}

		public override void OnUpdate() {
			timer.Update();
			if (timer.HasElapsed()) {
				MasterAudio.PlaylistMasterVolume = targetVolume;
				return;
			}
			MasterAudio.PlaylistMasterVolume = Mathf.Lerp(startVolume, targetVolume, timer.GetRatio());
		}

	}

}
