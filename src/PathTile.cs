/*
 * Holds the pathfinding state of one grid cell: its grid and world position, its A* node handle,
 * the description value that marks it as part of the path, and two weights. The permanent weight
 * changes only through IncreaseWeight, while the volatile weight is cleared and rebuilt every
 * frame by PathManager. Weight returns their sum, which is the cost link code uses for entering
 * this tile.
 */
using Velrivex.Containers;
using Common.Fsm;
using Common.Math;
using Common.Notification;
using JalnoRix.AStar;
using System;
using UnityEngine;

// Pathfinding-related data for a tile in our game.
[Serializable]
public class PathTile
{
	/// <summary>
	/// Set only by Init, so it stays null for tiles that never received a description.
	/// </summary>
	private JalnoRix.AStar.NodeHandle<PathTile> nodeHandle;
    [SerializeField] private Tile tile;
	/// <summary>
	/// 0 means the tile is not part of the path. Any other value is a PathDescription Tiled value.
	/// </summary>
	[SerializeField] private int pathDescription = 0;
	
	// Temporary weights do not persist from frame to frame.
	[SerializeField] private int volatileWeight = 0;
	
	// Weights set for multiple frames.
	[SerializeField] private int weight = 0;
	
	// The 3D map position corresponding to this tile.
	[SerializeField] private Vector3 worldPosition;
	
	//-------------------------------------------------------------------------
	public PathTile(Vector3 worldPosition, int tileX, int tileY)
	{
		this.worldPosition = worldPosition;
        tile = new Tile(new IntVector2(tileX, tileY));
	}

	//-------------------------------------------------------------------------
	public void Init(NodeHandle<PathTile> nodeHandle)
	{
		this.nodeHandle = nodeHandle;
		Assertion.AssertNotNull(this.nodeHandle);
		// Adding the tile to a new graph starts it with no weight.
		weight = 0;
		volatileWeight = 0;
	}
	
	//-------------------------------------------------------------------------
	public bool IsReachable()
	{
		// Every tile counts as reachable, so links into any tile are reachable.
		return true;
	}

	//-------------------------------------------------------------------------
	public NodeHandle<PathTile> NodeHandle
	{
		get { return nodeHandle; }
	}

    public IntVector2 TilePosition
    {
        get
        {
            return tile.TilePosition;
        }
    }

	//-------------------------------------------------------------------------
	public int PathDescription
	{
		get { return pathDescription; }
		set { pathDescription = value; }
	}
	
	//-------------------------------------------------------------------------
	public void IncreaseWeight(int numIncrease)
	{
		weight += numIncrease;
	}
	
	//-------------------------------------------------------------------------
	public void ClearVolatileWeight()
	{
		volatileWeight = 0;
	}
	
	//-------------------------------------------------------------------------
	public void IncreaseVolatileWeight()
	{
		// Each call adds 8; UpdateTileWeightProcessor calls it once per live defender standing on
		// the tile.
		volatileWeight += 8;
	}
	
	//-------------------------------------------------------------------------
	public int Weight
	{
		// For example, a permanent weight of 5 plus two defenders' 16 gives 21.
		get { return weight + volatileWeight; }
	}
	
	//-------------------------------------------------------------------------
	public Vector3 WorldPosition
	{
		get { return worldPosition; }
	}
	
	//-------------------------------------------------------------------------
	public void Invalidate()
	{
		// The tile object remains in the table, but IsValid and PathTableTable.HasTile now report
		// it as absent, and no new link is made into it.
		pathDescription = 0;
	}
	
	//-------------------------------------------------------------------------
	public bool IsValid()
	{
		return pathDescription != 0;
	}
}
