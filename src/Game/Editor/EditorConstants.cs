/*
 * Unit type names indexed by type gene value; gene 0 selects "Critter" and gene 1 "Runner".
 */
using UnityEngine;

namespace Game.Editor {
	public static class EditorConstants {
		public static readonly string[] ENEMY_UNIT_TYPES = {
			"Critter",
			"Runner",
			"Roach",
			"Crab",
			"Brawler",
			"Assassin",
			"Berserker",
			"Overlord",
			"Tank",
			"Hulk",
			"Monster",
			"Tyrant",
			"Vulture",
			"Imp",
			"Stalker",
			"Dragon"
		};
	}
}
