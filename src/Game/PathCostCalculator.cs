using UnityEngine;
using Common.Math;
using JalnoRix.AStar;

namespace Game {
    /**
    @brief Calculates a path cost between two tiles

    This object is a singleton, the only available instance can be accessed 
        through GetInstance(). The design decision to use a static instance 
        is mainly so that tile objects/path components can compare their 
        cost calculators in an easy way
    */
    public class PathCostCalculator : HeuristicCostCalculator<PathTile> {
        ////////////////////////////////////////
        // Ctor
        ////////////////////////////////////////
        private PathCostCalculator() {
        }

        #region Fields
        ////////////////////////////////////////
        // Fields
        ////////////////////////////////////////
        private static readonly HeuristicCostCalculator<PathTile> ONLY_INSTANCE
            = new PathCostCalculator();
        #endregion
        #region Methods
        ////////////////////////////////////////
        // Methods
        ////////////////////////////////////////
        /**
        @brief Gets the only instance of this cost calculator

        @return The only instance of this cost calculator.
        */
        public static HeuristicCostCalculator<PathTile> GetInstance() {
            // Always the same object, so comparing calculators by reference works.
            return ONLY_INSTANCE;
        }
        #endregion
        #region HeuristicCostCalculator<PathTile> Members
        ////////////////////////////////////////
        // HeuristicCostCalculator<PathTile> Members
        ////////////////////////////////////////
        public float ComputeCost(PathTile start, PathTile goal) {
            // Octile distance scaled by 10 so costs stay whole numbers: a diagonal step costs 14,
            // about 10 times the square root of 2.
            IntVector2 startTilePos = start.TilePosition;
            IntVector2 goalTilePos = goal.TilePosition;

            int dx = Mathf.Abs(startTilePos.x - goalTilePos.x);
            int dy = Mathf.Abs(startTilePos.y - goalTilePos.y);

            const int DIAG_MOVE_COST = 14; // 1.4 * 10
            const int LINEAR_MOVE_COST = 10;

            // Move diagonally along the shorter axis and straight for the rest. Example: dx 5, dy
            // 2 gives 14*2 + 10*3 = 58.
            if (dx > dy) {
                return DIAG_MOVE_COST * dy + LINEAR_MOVE_COST * (dx - dy);
            }
            // Covers dy >= dx; when dx equals dy the cost is purely diagonal, e.g. 3,3 gives 42.
            return DIAG_MOVE_COST * dx + LINEAR_MOVE_COST * (dy - dx);
        }
        #endregion
    }
}
