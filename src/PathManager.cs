/*
 * Builds and serves the path graph for a level taken from the "Path" layer of a Tiled map. Load
 * creates one PathTile per cell and tags each with a PathDescription value. SetupAStar then adds
 * the tiles that carry a description as A* nodes and links each one to its four neighbours. On
 * "LevelLoaded" the start, goal and unpassable tiles are handed to InterestingTileManagers. Every
 * frame, Update clears the per-frame weights and lets each defender raise the weight of its tile,
 * so that paths found afterwards go around defenders. The query methods all use the shared
 * tileTable and aStar.
 */
using Common.Math;
using Common.Notification;
using Game.Path;
using Game.Tile;
using JalnoRix.AStar;
using Common;
using Game;
using System;
using UnityEngine;

// Manages everything having to do with the path defined in Tiled.
public class PathManager : MonoBehaviour, NotificationHandler
{
    #region Attributes and data structures

    //-------------------------------------------------------------------------
    // Member variables from Unity.
    [SerializeField] private PathTileTable tileTable;
    [SerializeField] private TileMap tileMap;
    /// <summary>
    /// Converts grid cells to the world positions given to new PathTiles.
    /// </summary>
    [SerializeField] private TileMapDimension dimension;

    private InterestingTileManager startTileManager;
    private InterestingTileManager goalTileManager;
    /// <summary>
    /// All three are created on the first "LevelLoaded" and stay null before it, so
    /// ResolveStartTile and ResolveGoalTile must not be called earlier.
    /// </summary>
    private InterestingTileManager unpassableTileManager;

    // Cached object; do not reference directly, use the DefenderManager property.
    private DefenderManager defenderManager;

    //-------------------------------------------------------------------------
    // Evil stateful data structures.
    private IntVector2 neighborPosition = new IntVector2();
    /// <summary>
    /// Reused by ResolveTilePosition on every call, so each call overwrites the previous result.
    /// </summary>
    private AStarPath<PathTile> resolveTilePath = new AStarPath<PathTile>();

    // Note that we reuse the processor object to minimize GC.
    private Processor<Defender> updateTileWeightProcessor;

    // The path calculator for our tile map.
    private AStar<PathTile> aStar;

    #endregion

    #region Unity event methods

    //-------------------------------------------------------------------------
    void Awake()
    {
        // SetupAStar asserts that tileMap is set, so a serialised map or a Load must come before
        // Awake.
        SetupAStar();
        // The processor holds this tileTable reference; a later Load replaces both.
        updateTileWeightProcessor = new UpdateTileWeightProcessor(tileTable);

        // Registering here is what lets the "LevelLoaded" handling below run.
        NotificationSystem.GetInstance().AddHandler(this);
    }

    void OnDestroy()
    {
        NotificationSystem.GetInstance().RemoveHandler(this);
    }

    //-------------------------------------------------------------------------
    public string GetNotificationHandlerId()
    {
        return "PathManager";
    }

    //-------------------------------------------------------------------------
    public void HandleNotification(Notification notification)
    {
        if ("LevelLoaded".Equals(notification.GetId()))
        {
            // Runs only on "LevelLoaded", after Load has filled tileTable for the new map.
            ProcessInterestingTiles();
        }
    }

    //-------------------------------------------------------------------------
    private void ProcessInterestingTiles()
    {
        if (startTileManager == null)
        {
            startTileManager = new InterestingTileManager();
            startTileManager.AddDescription(PathDescription.START_1);
            startTileManager.AddDescription(PathDescription.START_2);
            startTileManager.AddDescription(PathDescription.START_3);
            startTileManager.AddDescription(PathDescription.START_4);
            startTileManager.AddDescription(PathDescription.START_5);
        }

        // Clear runs on every level load, so no tile from the previous level stays managed.
        startTileManager.Clear();

        if (goalTileManager == null)
        {
            goalTileManager = new InterestingTileManager();
            goalTileManager.AddDescription(PathDescription.GOAL_1);
            goalTileManager.AddDescription(PathDescription.GOAL_2);
            goalTileManager.AddDescription(PathDescription.GOAL_3);
            goalTileManager.AddDescription(PathDescription.GOAL_4);
            goalTileManager.AddDescription(PathDescription.GOAL_5);
        }

        goalTileManager.Clear();

        if (unpassableTileManager == null)
        {
            // Higher weight means that crawlers will do their utmost to avoid unpassable tiles.
            unpassableTileManager = new InterestingTileManager(10000);
            unpassableTileManager.AddDescription(PathDescription.UNPASSABLE_PATH);
        }

        unpassableTileManager.Clear();

        // Every cell is offered to all three managers, including cells that are not part of the
        // path.
        for (int col = 0; col < tileMap.Width; col++)
        {
            for (int row = 0; row < tileMap.Height; row++)
            {
                PathTile tile = tileTable.Get(col, row);

                startTileManager.Manage(tile);
                goalTileManager.Manage(tile);
                unpassableTileManager.Manage(tile);
            }
        }
    }

    #endregion

    #region Loading methods

    //-------------------------------------------------------------------------
    public void Load(TileMap tileMap, TileMapDimension dimension)
    {
        this.tileMap = tileMap;
        this.dimension = dimension;

        // Invalidates the tiles of the previous table before it is replaced.
        ClearTiles();

        tileTable = new PathTileTable(tileMap.Width, tileMap.Height);

        TileLayer pathLayer = tileMap.GetLayer("Path");

        for (int col = 0; col < pathLayer.Width; col++)
        {
            for (int row = 0; row < pathLayer.Height; row++)
            {
                int tileIndex = pathLayer.GetValueAt(col, row);
                // A PathTile is created for every cell, including empty ones. This keeps the later
                // Get calls that walk the whole grid from returning null.
                PathTile tileScript = InstantiatePathTile(col, row);

                // According to Tiled, 0 means no tile in this position. A 0-tile stays off the path.
                if (tileIndex == 0)
                {
                    continue;
                }

                // For example, a cell value of 10 becomes GOAL_1, and the tile stores 10.
                PathDescription description = PathDescription.Convert(tileIndex);
                tileScript.PathDescription = description.TiledValue;
            }
        }

        // A load after Awake builds the graph and the weight processor anew on the new table.
        if (updateTileWeightProcessor != null)
        {
            // The processor is still null before Awake, and Awake then does this setup itself. So
            // this block runs only for a load after Awake, where the graph and the processor would
            // otherwise still point at the old table.
            SetupAStar();
            updateTileWeightProcessor = new UpdateTileWeightProcessor(tileTable);
        }
    }

    //-------------------------------------------------------------------------
    private void ClearTiles()
    {
        if (tileTable == null)
        {
            return;
        }

        tileTable.Clear();
    }

    //-------------------------------------------------------------------------
    private PathTile InstantiatePathTile(int x, int y)
    {
        Vector3 position = dimension.ResolveTileCenterWorldPosition(x, y);

        PathTile tileScript = new PathTile(position, x, y);
        tileTable.Set(tileScript, x, y);

        return tileScript;
    }

    #endregion

    #region Node methods

    //-------------------------------------------------------------------------
    private void SetupAStar()
    {
        Assertion.AssertNotNull(tileMap, "tileMap");

        // A new graph is built each time, so nodes and links from an earlier map are dropped.
        aStar = new AStar<PathTile>();

        // Add nodes.
        for (int col = 0; col < tileMap.Width; col++)
        {
            for (int row = 0; row < tileMap.Height; row++)
            {
                // All nodes are added before any link, because AddNeighbor needs the neighbour's
                // NodeHandle to exist already.
                SetNodeHandle(col, row);
            }
        }

        // Add links.
        for (int col = 0; col < tileMap.Width; col++)
        {
            for (int row = 0; row < tileMap.Height; row++)
            {
                PrepareNeighbors(col, row);
            }
        }

        // Tells every PlayMaker FSM that the graph is ready.
        PlayMakerFSM.BroadcastEvent("PathLoaded");
    }

    //-------------------------------------------------------------------------
    private void SetNodeHandle(int x, int y)
    {
        PathTile tile = tileTable.Get(x, y);
        if (tile.PathDescription == 0)
        {
            // Ignore tiles that aren't part of the path.
            return;
        }

        NodeHandle<PathTile> nodeHandle = aStar.Add(tile);
        // Init also resets the tile's weights to 0.
        tile.Init(nodeHandle);
    }

    //-------------------------------------------------------------------------
    private void PrepareNeighbors(int x, int y)
    {
        PathTile tile = tileTable.Get(x, y);
        if (tile.PathDescription == 0)
        {
            // Ignore non-path tiles.
            return;
        }

        // The shared neighborPosition field is rewritten for each neighbour instead of creating
        // new vectors. The order is up, left, right, then down.
        neighborPosition.x = x;
        neighborPosition.y = y + 1;
        AddNeighbor(tile, neighborPosition);

        neighborPosition.x = x - 1;
        neighborPosition.y = y;
        AddNeighbor(tile, neighborPosition);

        neighborPosition.x = x + 1;
        neighborPosition.y = y;
        AddNeighbor(tile, neighborPosition);

        neighborPosition.x = x;
        neighborPosition.y = y - 1;
        AddNeighbor(tile, neighborPosition);
    }

    //-------------------------------------------------------------------------
    private void AddNeighbor(PathTile tile, IntVector2 neighborPosition)
    {
        Assertion.AssertNotNull(tile);
        Assertion.Assert(tile.IsValid());

        // Neighbours outside the map bounds are skipped before the table is read, so no row
        // wraparound can occur.
        if (neighborPosition.x < 0 || neighborPosition.x >= tileMap.Width)
        {
            return;
        }

        if (neighborPosition.y < 0 || neighborPosition.y >= tileMap.Height)
        {
            return;
        }

        PathTile neighbor = tileTable.Get(neighborPosition.x, neighborPosition.y);
        if (!neighbor.IsValid())
        {
            // Do not link from a valid node to an invalid one.
            return;
        }

        // Adds a one-way link. The neighbour adds the reverse link when its own PrepareNeighbors
        // runs, so a path between two tiles ends up linked in both directions. Each link costs 1
        // plus the destination tile's current weight.
        tile.NodeHandle.AddPath(neighbor.NodeHandle, new PathTileLink(tile, neighbor));
    }

    #endregion

    #region Public command-side methods

    public PathTile ResolveStartTile(string groupId)
    {
        return startTileManager.GetTile(groupId);
    }

    public PathTile ResolveGoalTile(string groupId)
    {
        return goalTileManager.GetTile(groupId);
    }

    public PathTile GetPathTile(IntVector2 tilePos)
    {
        return tileTable.Get(tilePos);
    }

    // Queries for a path between the start and the goal specified by its identifier.
    public IntVector2 ResolveTilePosition(IntVector2 start, GoalIdentifier<PathTile> goalIdentifier)
    {
        // Uses the A* overload that takes a GoalIdentifier: the search runs until the identifier
        // accepts a node, and the position of that node is returned.
        Assertion.Assert(tileTable.HasTile(start));

        PathTile startNode = tileTable.Get(start);
        Assertion.AssertNotNull(startNode);

        aStar.ResolvePath(resolveTilePath, startNode.NodeHandle, goalIdentifier, PathCostCalculator.GetInstance());
        if (resolveTilePath.Reachable)
        {
            return resolveTilePath.GetDestination().TilePosition;
        }

        Assertion.Assert(false, "Can't resolve a tile for the specified checker.");
        // An unreachable goal returns null after the assertion.
        return null;
    }

    //-------------------------------------------------------------------------
    public void QueryPath(AStarPath<PathTile> path, PathTile start, PathTile goal, Reachability<PathTile> reachability = null)
    {
        // Calling this with a tile that has no NodeHandle, because it has no description, passes a
        // null handle to the search.
        aStar.ResolvePath(path, start.NodeHandle, goal.NodeHandle, PathCostCalculator.GetInstance(), reachability);
    }

    //-------------------------------------------------------------------------
    public void QueryPath(AStarPath<PathTile> path, IntVector2 start, IntVector2 goal, Reachability<PathTile> reachability = null)
    {
        // Both ends must be path tiles before the overload that takes tiles is called.
        Assertion.Assert(tileTable.HasTile(start));
        PathTile startNode = tileTable.Get(start);
        Assertion.AssertNotNull(startNode);

        Assertion.Assert(tileTable.HasTile(goal));
        PathTile goalNode = tileTable.Get(goal);
        Assertion.AssertNotNull(goalNode);

        QueryPath(path, startNode, goalNode, reachability);
    }

    //-------------------------------------------------------------------------
    public bool HasPath(IntVector2 tile)
    {
        return tileTable.HasTile(tile);
    }

    //-------------------------------------------------------------------------
    public bool IsReachable(IntVector2 tilePos, Reachability<PathTile> reachability)
    {
        if (!tileTable.HasTile(tilePos))
        {
            return false;
        }

        PathTile tile = tileTable.Get(tilePos);
        // The reachability rule is applied only to tiles that HasTile accepts; any other position
        // is false.
        return reachability.IsReachable(tile);
    }

    public int GetPathTileWeight(IntVector2 tile)
    {
        // No HasTile check here, so the position must be inside the grid.
        return tileTable.Get(tile).Weight;
    }

    #endregion

    #region Update: Recalculate Weights

    // Hack because weight changes or defenders come and go, we need to recalculate tile weights each frame; ugly, but works.
    private void Update()
    {
        UpdateTileWeights();
    }

    private void UpdateTileWeights()
    {
        // Clearing comes first and defender weights are added afterwards. Otherwise the extra
        // weight would grow every frame. For example, two live defenders on the same tile give it
        // a volatile weight of 16, so a link into that tile costs 17 when its base weight is 0.
        for (int col = 0; col < tileMap.Width; col++)
        {
            for (int row = 0; row < tileMap.Height; row++)
            {
                tileTable.Get(col, row).ClearVolatileWeight();
            }
        }

        DefenderManager.ProcessDefenders(updateTileWeightProcessor);
    }

    /// <summary>
    /// The DefenderManager is found on first access and cached for later use.
    /// </summary>
    private DefenderManager DefenderManager
    {
        get
        {
            if (defenderManager == null)
            {
                defenderManager = Utils.GetRequiredComponent<DefenderManager>("DefenderManager");
            }

            return defenderManager;
        }
    }

    #endregion
}
