/*
 * Thin static wrapper over UnityEngine.Random.Range for ints and floats.
 */
namespace Game {

	using UnityEngine;

	public class RandomGenerator {

		/// <summary>
		/// The max is excluded, so (0, 3) yields 0, 1 or 2.
		/// </summary>
		public static int GetRandomRange(int inclusiveMin, int exclusiveMax) {
			return Random.Range(inclusiveMin, exclusiveMax);
		}

		public static float GetRandomRange(float min, float max) {
			return Random.Range(min, max);
		}
	}
}
