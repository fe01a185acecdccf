using Common;
using Common.Math;
using Game.Path;
using UnityEngine;

// A PathTile weight manager for defenders; step 1 of processing all defenders is clearing all tile weights (done by PathManager).
namespace Game
{
    public class UpdateTileWeightProcessor : Processor<Defender>
    {
        //-------------------------------------------------------------------------
        // LOCAL DATA

        private readonly PathTileTable tileTable;

        //-------------------------------------------------------------------------
        // Lifecycle methods.

        public UpdateTileWeightProcessor(PathTileTable tileTable)
        {
            this.tileTable = tileTable;
        }

        //-------------------------------------------------------------------------
        // Called by the system to process the specified item; should return true to terminate processing.

        public bool Process(Defender defender)
        {
            // Dead defenders add no weight.
            if (!defender.IsAlive())
            {
                return false;
            }

            IntVector2 tilePos = defender.SelfTileTransform.TilePosition;
            // Defenders standing off the path are skipped.
            if (!tileTable.HasTile(tilePos))
            {
                return false;
            }

            PathTile tile = tileTable.Get(tilePos);
            tile.IncreaseVolatileWeight();

            // Always returns false so every defender is processed.
            return false;
        }
    }
}
