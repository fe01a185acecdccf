using JalnoRix.AStar;
using JalnoRix.AStar.Service;
using Common.Math;
using UnityEngine;
using Common.Query;
using Game.Path;

/// <summary>
/// Rally point for the units.
///
/// This rally point may be the same position as the building or any other location on
/// the map.
///
/// Rally point will indicate the tile assigned to the units when reaching the destination
/// and the target position area. This behaviour is adapted to pathing, so depending on the
/// position of the rally point the output of the resolution will place the units in the nearest
/// walkable are around the rally point.
/// </summary>
public class RallyPoint : GoalIdentifier<PathTile> {
	//==============================
    // Variables
    //==============================
	/// <summary>
	/// Determines the building this rally point is attached to.
	/// </summary>
	private Building owner;
	
	/// <summary>
	/// A value indicating whether the rally points to the same location as the building.
	/// </summary>
	private bool pointsToBuilding = false;
	
	/// <summary>
	/// The position of the rally in tile coordinates
	/// </summary>
	private IntVector2 tilePosition;
	
	/// <summary>
	/// The position occupied by the first rally point.
	/// </summary>
	private IntVector2 occupied = null;

	//==============================
    // Constructor
    //==============================
	/// <summary>
	/// Initializes a new instance of the <see cref="RallyPoint"/> class.
	/// </summary>
	/// <param name="buildingOwner">Building owner.</param>
	public RallyPoint(Building buildingOwner) {
		// The owner supplies tile conversion, world position and movement range.
		owner = buildingOwner;
	}

	//==============================
    // Public interface
    //==============================
	/// <summary>
	/// Sets the rally point in tile coordinates.
	/// </summary>
	/// <param name="pointsToBuilding">If set to <c>true</c> points to building.</param>
	/// <param name="pos">Position.</param>
	public void Set(bool pointsToBuilding, IntVector2 pos) {
		this.pointsToBuilding = pointsToBuilding;
		tilePosition = pos;
	}
	
	/// <summary>
	/// Sets the rally point using world coordinates.
	/// </summary>
	/// <param name="pointsToBuilding">If set to <c>true</c> points to building.</param>
	/// <param name="pos">Position.</param>
	public void Set(bool pointsToBuilding, Vector3 pos) {
		// A world position is snapped to the owner's tile grid, so positions inside the same tile
		// give the same rally.
		Set(pointsToBuilding, this.owner.Dimension.ResolveWorldToTile(pos));
	}
	
	/// <summary>
	/// Determines whether this
	/// <see cref="RallyPoint"/> points to building.
	/// </summary>
	/// <value>
	/// <c>true</c> if points to building; otherwise, <c>false</c>.
	/// </value>
	public bool PointsToBuilding {
		get {
			return pointsToBuilding;
		}
	}
	
	/// <summary>
	/// Gets the position in tile coordinates.
	/// </summary>
	/// <value>The tile position.</value>
	public IntVector2 TilePosition {
		get {
			return tilePosition;
		}
	}
	
	/// <summary>
	/// Gets the world position.
	/// </summary>
	/// <value>The world position.</value>
	public Vector3 WorldPosition {
		get {
			// When the rally points to the building, the tile position is ignored and the
			// building's current position is returned.
			if (PointsToBuilding) {
				return owner.SelfTransform.position;
			}
			
			return owner.Dimension.ResolveTileCenterWorldPosition(tilePosition);
		}
	}

	/// <summary>
	/// Sets the rally points to units.
	/// </summary>
	/// <param name="a">The first unit.</param>
	/// <param name="b">The second unit.</param>
	/// <param name="pathManager">Path manager.</param>
	public void SetRallyPointsToUnits(Unit a, Unit b, PathManager pathManager) {
		if (pointsToBuilding) {
			// A building rally skips the path search and puts both units back on their starting
			// rally.
			a.GetComponent<Rally>().ResetToStartingRally();
			b.GetComponent<Rally>().ResetToStartingRally();
			return;
		}
		
		// Clearing occupied stops a tile left from an earlier call from blocking the first unit.
		// Setting it to the first result then keeps the second unit off that tile.
		occupied = null;
		IntVector2 first = FindSuitableRallyPosition(tilePosition, pathManager);
		a.GetComponent<Rally>().RallyTile = first;
		occupied = first;
		
		IntVector2 second = FindSuitableRallyPosition(tilePosition, pathManager);
		b.GetComponent<Rally>().RallyTile = second;
	}
	
	/// <summary>
	/// Finds a suitable position for the rally position.
	///
	/// The method will ensure that the position is still reachable and not occupied.
	/// </summary>
	/// <returns>A suitable position for the rally.</returns>
	/// <param name="start">Start position to search.</param>
	/// <param name="pathManager">Path manager.</param>
	private IntVector2 FindSuitableRallyPosition(IntVector2 start, PathManager pathManager) {
		// The start tile must have a path.
		Assertion.Assert(pathManager.HasPath(start), "No path for the specified rally position: " + start);
		
		// The start tile is kept only if its weight is zero and it is suitable. Otherwise the path
		// manager searches from it, using IsGoal below as the acceptance test.
		if (pathManager.GetPathTileWeight(start) == 0 && IsSuitableRallyPosition(start)) {
			return start;
		}
			
		return pathManager.ResolveTilePosition(start, this);
	}
	
	/// <summary>
	/// Determines whether the specified position is the goal.
	/// </summary>
	/// <param name="position">Position.</param>
	public bool IsGoal(PathTile position) {
		// Only considers as a suitable position those tiles that are reachable and are within
		// the movement range.
		if (position.Weight > 0) {
			// This matches the weight-zero rule applied to the start tile.
			return false;
		}
		
		return IsSuitableRallyPosition(position.TilePosition);
	}
	
	/// <summary>
	/// Determines whether the tile position can be used as a suitable rally point.
	/// </summary>
	/// <returns><c>true</c>, if suitable rally position, <c>false</c> otherwise.</returns>
	/// <param name="pos">Position in tile coordinates.</param>
	private bool IsSuitableRallyPosition(IntVector2 pos) {
		// Not occupied by any of the rally positions.
		if (pos.Equals(occupied)) {
			return false;
		}

		// Not behind walls.
		return owner.IsWithinMovementRange(pos);
	}
}
