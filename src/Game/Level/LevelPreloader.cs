using System.Collections.Generic;
using UnityEngine;
using Game.Unit;

namespace Game.Level {
	/// <summary>
	/// Fills the unit pools with the crawlers a level's waves use, one unit per frame, so they are
	/// not built in the middle of a wave.
	/// </summary>
	public class LevelPreloader : MonoBehaviour {
		private readonly Queue<string> pending = new Queue<string>();

		// The pools keep their instances across levels, so a unit is preloaded only once.
		private readonly HashSet<string> preloaded = new HashSet<string>();

		private UnitManager unitManager;

		/// <summary>
		/// Drops what the previous level still had waiting.
		/// </summary>
		public void Clear() {
			pending.Clear();
		}

		public void Add(WaveSet waveSet) {
			for (int i = 0; i < waveSet.SpawnCount; i++) {
				string unitId = waveSet.GetSpawnAt(i).UnitId;
				if (!preloaded.Contains(unitId) && !pending.Contains(unitId)) {
					pending.Enqueue(unitId);
				}
			}
		}

		/// <summary>
		/// A unit without preloadPerRate (0) is left to its pool's demand.
		/// </summary>
		private void Update() {
			if (pending.Count == 0) {
				return;
			}
			if (unitManager == null) {
				unitManager = Utils.GetRequiredComponent<UnitManager>("UnitManager");
			}

			string unitId = pending.Dequeue();
			preloaded.Add(unitId);
			UnitData data = unitManager.GetUnitData(unitId);
			if (data.PreloadPerRate > 0) {
				unitManager.PreloadUnitType(data.Type.TextRepresentation, data.PreloadPerRate);
				unitManager.PreloadUnitView(unitId, data.PreloadPerRate);
			}
		}
	}
}
