using Common;
using UnityEngine;

namespace Game {

    /// <summary>
    /// Consolidates all z constants, so that we have a better overview of how the
    /// z-layering works without duplicating any z constants.
    /// </summary>
    public static class ZLayers {

        // === Terrain Z Constants ===

        /// <summary>
        /// Z position of the ground terrain.
        /// </summary>
        public static readonly float GROUND = 0f;

        /// <summary>
        /// Z position for empty plot terrain.
        /// Must be in front of the ground terrain in order to be visible.
        /// </summary>
        public static readonly float EMPTY_SLOT = -1.35f;

        /// <summary>
        /// Z position of the buildings.
        /// Must be in front of the ground terrain and the empty plot terrain.
        /// </summary>
        public static readonly float BUILDINGS = -1.4f;

        /// <summary>
        /// Z position for static ground UI, like the plot highlight.
        /// Must be in front of the terrain and the buildings in order to be visible.
        /// </summary>
        public static readonly float GROUND_UI = -2.3f;

        /// <summary>
        /// The position at which the unit is placed within its tile.
        /// Must be in front of the ground UI.
        /// </summary>
        public static readonly float UNIT_Z = -2.5f;

        /// <summary>
        /// The start of the depth layering of units.
        /// </summary>
        public static readonly float START_UNIT_Z = UNIT_Z;

        /// <summary>
        /// The end of the depth layering of units.
        /// </summary>
        public static readonly float END_UNIT_Z = -3.0f;

        /// <summary>
        /// The position of world bound UI elements, like e.g. health bars.
        /// Must be in front of everything else.
        /// </summary>
        public static readonly float WORLD_UI = -10f;

        /// <summary>
        /// Resolves the Z position that a unit should have based on the given tile
        /// position (top-down perspective).
        /// <param name="tileTransform">The tile transform of the unit.</param>
        /// <returns>The resolved Z position.</returns>
        /// </summary>
        public static float ResolveUnitZ(TileTransform tileTransform) {
            var positionY = tileTransform.SelfTransform.position.y;
            var top = tileTransform.Dimension.Top;
            var bottom = tileTransform.Dimension.Bottom;
            // The weight is 0 at Top and 1 at Bottom, and it is not clamped. A position outside
            // the tile lands beyond the unit range. Top and Bottom must differ.
            var weight = (positionY - top) / (bottom - top);
            // Lower units get a more negative z, so they draw in front of higher ones. With Top
            // 10, Bottom 0 and y 2.5, the weight is 0.75 and z = -2.5 + 0.75 × -0.5 = -2.875.
            return START_UNIT_Z + weight * (END_UNIT_Z - START_UNIT_Z);
        }
    }
}
