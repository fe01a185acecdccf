/*
 * Moves one playlist controller's volume from a start to an end value over a duration, timed
 * against the named time reference. Init must run before the owning state is entered, since it
 * resolves the controller by name. When the timer elapses, the volume is set exactly to the end
 * value and the optional finish event is sent.
 */
using Common.Fsm;
using UnityEngine;

namespace Game
{
	public class FadePlaylistVolume : FsmActionAdapter {

		private CountdownTimer timer;

		private float startVolume;

		private float endVolume;

		private float duration;

		private string finishEvent;

		private PlaylistController playlistController;

		public FadePlaylistVolume(FsmState owner, string timeReferenceName) : base(owner) {
			timer = new CountdownTimer(1f, timeReferenceName);
		}

		public void Init(string playlistControllerName, float startVolume, float endVolume, float duration, string finishEvent) {
			playlistController = PlaylistController.InstanceByName(playlistControllerName);
			this.startVolume = startVolume;
			this.endVolume = endVolume;
			this.duration = duration;
			this.finishEvent = finishEvent;
		}

		public override void OnEnter() {
			timer.Reset(duration);
			playlistController.playlistVolume = startVolume;
		}

		public override void OnUpdate() {
			timer.Update();
			if (timer.HasElapsed()) {
				Finish();
				return;
			}
			playlistController.playlistVolume = Mathf.Lerp(startVolume, endVolume, timer.GetRatio());
		}

		private void Finish() {
			playlistController.playlistVolume = endVolume;
			// A null or empty event sends nothing. This lets several fades share one state while
			// only one of them drives the transition.
			if (!string.IsNullOrEmpty(finishEvent)) {
				GetOwner().SendEvent(finishEvent);
			}
		}

	}

}
