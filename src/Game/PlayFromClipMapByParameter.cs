/*
 * Looks up the clip by the string held in a notification parameter whose name is set at
 * construction. The clip plays at the notification's Position, or at the zero vector if there is
 * none. Unknown keys play nothing.
 */
using Common.Notification;
using UnityEngine;

namespace Game
{
	public class PlayFromClipMapByParameter : PlaySfxLogicAdapter {

		private readonly AudioClipMap clipMap;

		private readonly string parameterId;

		public PlayFromClipMapByParameter(
			PrefabManager sfxPlayerPool,
			AudioClipMap clipMap,
			string parameterId
		) : base(sfxPlayerPool) {
			this.clipMap = clipMap;
			this.parameterId = parameterId;
			Assertion.AssertNotEmpty(parameterId);
		}

		public override void Play(Notification notification) {
			string id = notification.GetParameter<string>(parameterId);
			Vector3 position = VectorUtils.ZERO;
			if (notification.HasParameter("Position")) {
				position = notification.GetParameter<Vector3>("Position");
			}
			if (clipMap.ContainsClip(id)) {
				Play(clipMap.GetClip(id), position);
			}
		}

	}

}
