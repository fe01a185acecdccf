/*
 * Plays a clip chosen by notification id from the mappings added with AddClipMapping; a later
 * mapping for the same id replaces the earlier one. Ids without a mapping play nothing, and a
 * missing Position parameter means the zero vector.
 */
using Common.Notification;
using UnityEngine;
using System.Collections.Generic;

namespace Game
{

	public class MappedSfxPlayLogic : PlaySfxLogicAdapter {

		private Dictionary<string, AudioClip> notifClipMap;

		public MappedSfxPlayLogic(
			PrefabManager sfxPlayerPool
		) : base(sfxPlayerPool) {
			notifClipMap = new Dictionary<string, AudioClip>();
		}

		public void AddClipMapping(string notifId, AudioClip clip) {
			Assertion.AssertNotNull(clip);
			notifClipMap[notifId] = clip;
		}

		public override void Play(Common.Notification.Notification notification) {
			if (notifClipMap.ContainsKey(notification.GetId())) {
				Vector3 position = VectorUtils.ZERO;
				if (notification.HasParameter("Position")) {
					position = notification.GetParameter<Vector3>("Position");
				}
				Play(notifClipMap[notification.GetId()], position);
			}
		}

	}

}
