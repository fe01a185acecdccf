/*
 * Inclusive integer range whose start must not exceed its end; both ends count, so 3 to 5 contains
 * 3, 4 and 5.
 */
using UnityEngine;

namespace Game.Editor {
	public class IntRange {
		private readonly int start, end;

		public IntRange(int start, int end) {
			this.start = start;
			this.end = end;

			Assertion.Assert(this.start <= this.end, "start <= end");
		}

		public bool IsWithinRange(int anInt) {
			return (start <= anInt && anInt <= end);
		}

		public int End {
			get {
				return end;
			}
		}

		public int Start {
			get {
				return start;
			}
		}
	}
}
