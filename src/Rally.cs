using JalnoRix.AStar;
using Common.Utils;
using Game.Tile;

using UnityEngine;

using Common.Math;

//Note that Rally will search through an area to find a qualified rally tile (A valid path tile and does not
//have other units at that tile).  This is a very naive algorithm for now.
[RequireComponent(typeof(PathCrawler))]
[RequireComponent(typeof(TileTransform))]
public class Rally : BaseBehaviour, JalnoRix.AStar.Reachability<PathTile> {

	private IntVector2 startRallyTile;
	private IntVector2 rallyTile;
	private IntVector2 viableRallyTile;

	private PathManager pathManager;
	private TileMapDimension dimension;
	private PathCrawler pathCrawler;
	private NotificationSystemComponent notificationSystem;
	private Building buildingOwner;

	public void Init(Building buildingOwner, IntVector2 startRallyTile, PathManager pathManager, TileMapDimension dimension) {
		this.buildingOwner = buildingOwner;
		Assertion.AssertNotNull(this.buildingOwner);

		this.startRallyTile = startRallyTile;
		this.rallyTile = startRallyTile;
		this.viableRallyTile = rallyTile;

		this.pathManager = pathManager;
		Assertion.AssertNotNull(this.pathManager);

		this.dimension = dimension;
		Assertion.AssertNotNull(dimension);

		this.pathCrawler = GetRequiredComponent<PathCrawler>();
		this.notificationSystem = GetRequiredComponent<NotificationSystemComponent>();
	}

	public IntVector2 RallyTile {
		get {
			return rallyTile;
		}
		set {
			this.rallyTile = value;
			// Any new rally tile discards the previously resolved neighbour until
			// ResolvePathToRallyPoint runs again.
			this.viableRallyTile = rallyTile;
			notificationSystem.Post("RallyPointChanged");
		}
	}

	public void ResetToStartingRally() {
		RallyTile = startRallyTile;
	}

	public Vector3 GetStartingRallyWorldPosition() {
		return dimension.ResolveTileCenterWorldPosition(startRallyTile);
	}

	public void ResolvePathToRallyPoint() {
		IntVector2 currentTile = SelfTileTransform.TilePosition;
		// The viable tile is recomputed on every call because occupancy changes as units move.
		this.viableRallyTile = ResolveViableRallyTile();
		pathCrawler.StartCrawl(currentTile, viableRallyTile, null);
	}

	/// <summary>
	/// Path search only accepts tiles inside the owning building's movement range.
	/// </summary>
	public bool IsReachable(PathTile position) {
		return this.buildingOwner.IsWithinMovementRange(position.WorldPosition);
	}

	public bool IsInRallyPoint() {
		IntVector2 currentTile = SelfTileTransform.TilePosition;
		// A unit counts as rallied on either the requested tile or the substitute neighbour it was
		// sent to.
		return currentTile.Equals(rallyTile) || currentTile.Equals(viableRallyTile);
	}

	/// <summary>
	/// Picks the tile units actually walk to. If the rally tile has zero path weight it is used as
	/// is. Otherwise the 3x3 block around it is scanned from (+1,+1) down to (-1,-1), and the first
	/// tile that has a path and zero weight wins. Taking the weight as occupancy follows the file's
	/// own note.
	/// </summary>
	private IntVector2 ResolveViableRallyTile() {
		int rallyPointWeight = pathManager.GetPathTileWeight(rallyTile);
		if(rallyPointWeight == 0) {
			return rallyTile; 
		
		} else {
			IntVector2 nearbyTile = new IntVector2();
			//Start at 1 to search for more center tiles instead of edgle tiles
			for(int i = 1; i >= -1; i--) {
				for(int j = 1; j >= -1; j--) {
					// nearbyTile is reused across iterations, so it must be reset from rallyTile
					// before each offset is applied.
					nearbyTile.Set(rallyTile);
					nearbyTile.x += i;
					nearbyTile.y += j;

					if(pathManager.HasPath(nearbyTile) && pathManager.GetPathTileWeight(nearbyTile) == 0) {
						return nearbyTile;
					}
				}
			}
			//No more viable tiles, just go to the valid rally tile
			return rallyTile;
		}
	}

}
