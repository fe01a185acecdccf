/*
 * Groups path tiles by PathDescription, keeping only the groups registered through AddDescription,
 * and hands out a random tile from a group. Groups must be registered before Manage is called, or
 * their tiles are dropped. Every tile that is kept gets its weight raised by tileWeight (8 by
 * default). GetTile asserts that the group is registered and holds at least one tile.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game.Path {
    public class InterestingTileManager {
        ////////////////////////////////////////
        // Constants
        ////////////////////////////////////////
        private const int DEFAULT_TILE_WEIGHT = 8;

        ////////////////////////////////////////
        // Fields
        ////////////////////////////////////////
        private List<PathDescription> descriptionList;
        /// <summary>
        /// A group gets a list only when its first tile is managed, so a registered group can have
        /// no entry here.
        /// </summary>
        private Dictionary<PathDescription, List<PathTile>> tileListMap;
        /// <summary>
        /// The amount added to a tile's weight each time it is managed.
        /// </summary>
        private int tileWeight;

        ////////////////////////////////////////
        // Ctor
        ////////////////////////////////////////
        public InterestingTileManager()
            : this(DEFAULT_TILE_WEIGHT) {
        }
        public InterestingTileManager(int tileWeight) {
            this.descriptionList = new List<PathDescription>();
            this.tileListMap = new Dictionary<PathDescription, List<PathTile>>();
            this.tileWeight = tileWeight;

        }

        #region Methods
        ////////////////////////////////////////
        // Methods
        ////////////////////////////////////////
        public void AddDescription(PathDescription desc) {
            this.descriptionList.Add(desc);
        }

        /**
        @brief Gets a record of a tile of the specified group
        */
        public PathTile GetTile(string groupId) {
            // The string id is converted the same way Manage converts a tile's numeric
            // description, so both must map to the same PathDescription.
            PathDescription desc = PathDescription.Convert(groupId);
            Assertion.Assert(this.descriptionList.Contains(desc),
                "This manager does not manage tiles of " + groupId);
            Assertion.Assert(this.tileListMap.ContainsKey(desc),
                "There are no tiles for the specified group: " + groupId);

            List<PathTile> tiles = this.tileListMap[desc];
            // The upper bound is exclusive when this follows the usual range rule, giving
            // 0..Count-1.
            return tiles[RandomGenerator.GetRandomRange(0, tiles.Count)];
        }

        public void Manage(PathTile tile) {
            // A description of 0 is skipped before any conversion, and the tile's weight is left
            // as it was.
            if (tile.PathDescription == 0) {
                return;
            }
            PathDescription desc 
                = PathDescription.Convert(tile.PathDescription);
            // Tiles from unregistered groups are dropped without any error.
            if (!this.descriptionList.Contains(desc)) {
                return;
            }

            List<PathTile> tiles = null;
            if (this.tileListMap.ContainsKey(desc)) {
                tiles = this.tileListMap[desc];
            }
            else {
                tiles = new List<PathTile>();
                this.tileListMap[desc] = tiles;
            }

            // Nothing prevents duplicates. Managing the same tile twice, with a weight of 8,
            // raises its weight by 16 and lists it twice, which doubles its chance in GetTile.
            tile.IncreaseWeight(this.tileWeight);
            tiles.Add(tile);
        }

        public void Clear() {
            // The keys go too, so GetTile after Clear reports a group with no tiles. Tile weights
            // are not lowered back.
            this.tileListMap.Clear();
        }
        #endregion
    }
}
