/*
 * Stores a PathTile for every cell of a width-by-height grid in one row-major array that Unity can
 * serialise. Set fills each slot once, Get reads a slot without a bounds check, and HasTile tells
 * whether a position is inside the grid and holds a tile that belongs to the path. Clear marks
 * every stored tile invalid instead of removing it.
 */
using Velrivex.Containers;
using Common.Math;
using JalnoRix.AStar;
using System;
using UnityEngine;

// Keeps track of all PathTiles in our world.
namespace Game.Path
{
    [Serializable]
    public class PathTileTable
    {
        [SerializeField] private int width;
        [SerializeField] private int height;
        /// <summary>
        /// The cell at (x, y) is stored at index y * width + x.
        /// </summary>
        [SerializeField] private PathTile[] tiles;

        public PathTileTable(int width, int height)
        {
            this.width = width;
            this.height = height;
            tiles = new PathTile[width * height];
        }

        public void Set(PathTile tile, int x, int y)
        {
            int linearIndex = ComputeLinearIndex(x, y);

            // Each slot may be filled only once, so a table cannot be refilled; PathManager builds
            // a new table on each Load instead.
            Assertion.Assert(tiles[linearIndex] == null, "Tile at the specified position should be empty.");

            tiles[linearIndex] = tile;
        }

        public PathTile Get(int x, int y)
        {
            int linearIndex = ComputeLinearIndex(x, y);

            // The caller must pass a position inside the grid. Only HasTile checks bounds.
            return tiles[linearIndex];
        }

        public PathTile Get(IntVector2 tilePos)
        {
            return Get(tilePos.x, tilePos.y);
        }

        public bool HasTile(int x, int y)
        {
            int linearIndex = ComputeLinearIndex(x, y);
            // An x outside 0..width-1 would wrap onto the next row, so it is checked on its own. An
            // empty slot holds no tile.
            if (x < 0 || x >= width || linearIndex < 0 || linearIndex >= tiles.Length)
            {
                return false;
            }

            // A tile that exists but was never given a description, or was invalidated, counts as
            // absent.
            return tiles[linearIndex] != null && tiles[linearIndex].PathDescription != 0;
        }

        public bool HasTile(IntVector2 tilePos)
        {
            return HasTile(tilePos.x, tilePos.y);
        }

        /// <summary>
        /// For example, with width 10, position (3, 2) maps to index 23.
        /// </summary>
        private int ComputeLinearIndex(int x, int y)
        {
            return y * width + x;
        }

        // Clears all managed tiles.
        public void Clear()
        {
            for (int i = 0; i < tiles.Length; ++i)
            {
                PathTile pathTile = tiles[i];
                if (pathTile != null)
                {
                    // Invalidating sets the tile's description to 0, so IsValid and HasTile report
                    // it as absent.
                    tiles[i].Invalidate();
                }
            }
        }
    }

}
