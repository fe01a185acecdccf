/*
 * Plays a sound for a building creation notification. The BuildingId parameter picks the clip from
 * the clip map, and the clip plays at the zero vector; ids with no clip play nothing.
 */
using UnityEngine;

namespace Game
{
	public class BuildingCreationSfxLogic : PlaySfxLogicAdapter {

		private readonly AudioClipMap clipMap;

		public BuildingCreationSfxLogic(
			PrefabManager sfxPlayerPool,
			AudioClipMap clipMap
		) : base(sfxPlayerPool) {
			this.clipMap = clipMap;
		}

		public override void Play(Common.Notification.Notification notification) {
			string id = notification.GetParameter<string>("BuildingId");
			if (clipMap.ContainsClip(id)) {
				Play(clipMap.GetClip(id), VectorUtils.ZERO);
			}
		}
	}

}
