using Velrivex.Xml;
using Common.Utils;

namespace Game.Level {
	/// <summary>
	/// One wave of a level, read from a WaveSet element of the level file.
	/// </summary>
	// <WaveSet><Spawn unit="Critter" count="3" interval="1.5" start="START_1" goal="GOAL_1"/>...</WaveSet>
	// Each Spawn sends count crawlers of the unit id (a Unit name in the unit data), one every interval
	// seconds, from a tile of the start group to a tile of the goal group (PathDescription text ids, as
	// PathManager.ResolveStartTile/ResolveGoalTile and Crawler.Init take them). The spawns of a set run
	// side by side; the sets run in document order.
	public class WaveSet {
		private const string SPAWN_ELEMENT = "Spawn";

		/// <summary>
		/// One group of crawlers of the same unit.
		/// </summary>
		public class Spawn {
			public readonly string UnitId;
			public readonly int Count;
			public readonly float Interval;
			public readonly string StartGroup;
			public readonly string GoalGroup;

			public Spawn(AgXmlNode node) {
				UnitId = node.GetAttribute("unit");
				Assertion.AssertNotEmpty(UnitId);
				Count = node.GetAttributeAsInt("count");
				Interval = node.GetAttributeAsFloat("interval");
				StartGroup = node.GetAttribute("start");
				GoalGroup = node.GetAttribute("goal");
			}
		}

		private readonly SimpleList<Spawn> spawns = new SimpleList<Spawn>();

		public WaveSet(AgXmlNode waveSetNode) {
			foreach (AgXmlNode child in waveSetNode.Children) {
				if (SPAWN_ELEMENT.Equals(child.TagName)) {
					spawns.Add(new Spawn(child));
				}
			}
		}

		public int SpawnCount {
			get { return spawns.Count; }
		}

		public Spawn GetSpawnAt(int index) {
			return spawns[index];
		}
	}
}
