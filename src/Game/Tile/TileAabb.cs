/*
 * Integer axis-aligned bounding box over tile coordinates that grows as positions are added, with
 * inclusive bounds.
 */
using System;
using UnityEngine;

using Common.Math;

namespace Game.Tile {
	[Serializable]
	public class TileAabb {
		[SerializeField]
		private IntVector2 min;
		
		[SerializeField]
		private IntVector2 max;

		public TileAabb() {
			this.min = new IntVector2();
			this.max = new IntVector2();

			Empty();
		}

		private static readonly int BIG_NUMBER = 1000000;
		/// <summary>
		/// Sets min above and max below any expected tile coordinate, so min &gt; max marks
		/// emptiness and the first Add sets both corners; for example, Add((3,5)) then gives min =
		/// max = (3,5).
		/// </summary>
		public void Empty() {
			this.min.x = BIG_NUMBER;
			this.min.y = BIG_NUMBER;
			
			this.max.x = -BIG_NUMBER;
			this.max.y = -BIG_NUMBER;

			Assertion.Assert(IsEmpty(), "AABB should be empty at this point.");
		}

		public bool IsEmpty() {
			return min.x > max.x || min.y > max.y;
		}

		public void Add(IntVector2 pos) {
			if (pos.x < min.x) {
				min.x = pos.x;
			}
			if (pos.y < min.y) {
				min.y = pos.y;
			}
			if (pos.x > max.x) {
				max.x = pos.x;
			}
			if (pos.y > max.y) {
				max.y = pos.y;
			}
		}

		public bool Contains(IntVector2 p) {
			return min.x <= p.x && p.x <= max.x && 
			       min.y <= p.y && p.y <= max.y;
		}

		public IntVector2 Min {
			get { return min; }
		}
		public IntVector2 Max {
			get { return max; }
		}
	}

}
