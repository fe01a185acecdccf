/*
 * Extension methods on Bounds that test containment and overlap using only x and y, so objects at
 * different depths still count as touching.
 */
using UnityEngine;

namespace Common {
    /// <summary>Bounds tests on the XY plane only (z is ignored).</summary>
    public static class BoundsUtils {
        public static bool Contains2D(this Bounds bounds, Vector3 point) {
            Vector3 min = bounds.min;
            Vector3 max = bounds.max;
            // Edges are inclusive: with min (0,0) and max (2,2), the point (2,1,5) is contained.
            return min.x <= point.x && point.x <= max.x && min.y <= point.y && point.y <= max.y;
        }

        public static bool Intersects2D(this Bounds bounds, Bounds other) {
            return bounds.min.x <= other.max.x && other.min.x <= bounds.max.x
                && bounds.min.y <= other.max.y && other.min.y <= bounds.max.y;
        }
    }
}
