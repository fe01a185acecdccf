using JalnoRix.AStar;
using Common.Math;
using Game.Tile;
using UnityEngine;

namespace Game.Path
{
	/// <summary>
	/// A link between two pathfinding nodes.
	/// </summary>
	public class PathTileLink : Link
	{
		private PathTile destination;
		private float distance;
		
		public PathTileLink(PathTile start, PathTile destination)
		{
			this.destination = destination;
			// Every step between neighbours has a base cost of 1; the start tile is not kept.
			distance = 1;
		}
		
		/// <summary>
		/// The distance between the start and end node, along this path.
		/// </summary>
		public float GetDistance()
		{
			// The cost of entering a tile: 1 plus that tile's weight, so a tile with one defender
			// costs 9.
			return distance + destination.Weight;
		}
		
		/// <summary>
		/// A path is only reachable if its endpoint is reachable.
		/// </summary>
		public bool IsReachable()
		{
			return destination.IsReachable();
		}
		
	}
}
