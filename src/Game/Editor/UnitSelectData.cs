/*
 * Pairs a fixed unit name with a changeable selection flag that starts unselected.
 */
using UnityEngine;

namespace Game.Editor {
	public class UnitSelectData {
		private readonly string unitName;
		private bool selected;

		public UnitSelectData(string unitName) {
			this.unitName = unitName;
			selected = false;
		}

		public string UnitName {
			get {
				return unitName;
			}
		}

		public bool Selected {
			get {
				return selected;
			}
			set {
				selected = value;
			}
		}
	}
}
