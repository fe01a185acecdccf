/*
 * Forwards the three tolerant float comparisons unchanged to the global Comparison class, so code
 * in the Common.Math namespace gets the same results.
 */
namespace Common.Math {
    /// <summary>The global Comparison under Common.Math, for callers that alias it.</summary>
    public static class Comparison {
        public static bool TolerantEquals(float a, float b) {
            return global::Comparison.TolerantEquals(a, b);
        }

        public static bool TolerantLesserThanOrEquals(float a, float b) {
            return global::Comparison.TolerantLesserThanOrEquals(a, b);
        }

        public static bool TolerantGreaterThanOrEquals(float a, float b) {
            return global::Comparison.TolerantGreaterThanOrEquals(a, b);
        }
    }
}
