using JalnoRix.AStar;
using Common.Math;
using UnityEngine;

/**
@brief A component that perform a path

Each of this crawler can only perform one path at a time. 
*/
public class PathCrawler : BaseBehaviour {
    ////////////////////////////////////////
    // Constants
    ////////////////////////////////////////
    private const string PATH_MANAGER = "PathManager";

    ////////////////////////////////////////
    // Fields
    ////////////////////////////////////////
    private PathManager pathManager;
    /// <summary>
    /// A single path object is reused for every query, so a new query replaces the route being
    /// followed.
    /// </summary>
    private AStarPath<PathTile> path;
    private PathTile currentTargetTile;

    ////////////////////////////////////////
    // Ctor
    ////////////////////////////////////////
    private void Awake() {
        this.path = new AStarPath<PathTile>();
    }
    private void OnEnable() {
        // Looked up again each time the component is enabled, so an object named PathManager must
        // exist at that point.
        this.pathManager = Utils.GetComponent<PathManager>(PATH_MANAGER);
    }

    #region Methods
    ////////////////////////////////////////
    // Methods
    ////////////////////////////////////////
    /**
    @brief Starts the specified path

    @param start
        The start tile
    @param goal
        The goal tile
    @param reachability
        A Reachability object that's checked when determining *neighbors*
    */
    public void StartCrawl(PathTile start, PathTile goal,
            Reachability<PathTile> reachability = null) {
        this.pathManager.QueryPath(this.path, start, goal, reachability);
        // Callers must only start a crawl between tiles that can reach each other; use IsReachable
        // first when unsure.
        Assertion.Assert(this.path.Reachable);

        // Rewinds to the start and clears the target so DetermineNextPath gives the first tile.
        ResetCrawl();
    }
    
    /**
    @brief Starts the specified path

    @param startPos
        The position of the start tile
    @param goalPos
        The position of the goal tile
    @param reachability
        A Reachability object that's checked when determining *neighbors*
    */
    public void StartCrawl(IntVector2 startPos, IntVector2 goalPos,
            Reachability<PathTile> reachability = null) {
        this.pathManager.QueryPath(
            this.path, startPos, goalPos, reachability);
        Assertion.Assert(this.path.Reachable);

        ResetCrawl();
    }

    /**
    @brief Determines whether the specified path is reachable
    */
    public bool IsReachable(
            IntVector2 startPos, IntVector2 goalPos,
            Reachability<PathTile> reachability = null) {
        // This overwrites the crawler's current path, so calling it mid-crawl replaces the route
        // and leaves the old position invalid.
        this.pathManager.QueryPath(this.path, startPos, goalPos, reachability);
        return this.path.Reachable;
    }

    /**
    @brief Restarts the current path
    */
    public void ResetCrawl() {
        this.path.RestartPath();

        // The target stays unset until DetermineNextPath runs; reading it earlier fails.
        this.currentTargetTile = null;
    }

    public bool HasMorePaths() {
        return this.path.HasMorePath();
    }

    public void DetermineNextPath() {
        // Call only when HasMorePaths is true.
        this.currentTargetTile = this.path.NextPath();
    }

    public IntVector2 CurrentTargetTilePosition {
        get {
            Assertion.AssertNotNull(this.currentTargetTile);
            return this.currentTargetTile.TilePosition;
        }
    }

    public Vector3 GetTargetPathPosition() {
        // Unlike CurrentTargetTilePosition there is no assertion here, so an unset target throws.
        return this.currentTargetTile.WorldPosition;
    }

    public bool HasPath(IntVector2 tilePos) {
        return this.pathManager.HasPath(tilePos);
    }

    #endregion
    #region Properties

    public AStarPath<PathTile> Path {
        get { return this.path; }
    }
    #endregion
}
