/*
 * Turns a parsed tile map into scene content and answers tile queries about it. SetTileMap stores
 * the map, resets the shared map dimension and the gizmo, and computes world-space camera bounds
 * from "CameraBounds" objects. InstantiateObjects then rebuilds the map objects root, the road and
 * minimap batchers, and loads the path manager, so it needs a map to be set first. Awake registers
 * three query resolvers and OnDestroy removes them, which lets other code ask whether a world
 * position lies on a path. In the editor, OnDrawGizmos previews the map and the bounds.
 */
using UnityEngine;
using Game;
using Game.Tile;
using Game.Path;
using Velrivex.Xml;
using Common.Query;
using Common.Math;

public class TileMapParser : MonoBehaviour
{
	/// <summary>
	/// Broadcast to all PlayMaker FSMs in Start.
	/// </summary>
	private const string EVENT_START_LEVEL = "StartLevel";

	/// <summary>
	/// An object whose "usage" property equals "Position" becomes a named empty object. Its
	/// "instantiate" property, either "Start" or "Goal", picks which prefab is added under it.
	/// </summary>
	private const string USAGE_PROPERTY = "usage";
	private const string POSITION_USAGE = "Position";

	private const string INSTANTIATE_PROPERTY = "instantiate";
	private const string START = "Start";
	private const string GOAL = "Goal";

	/// <summary>
	/// Passed to the map dimension and to the gizmo when they are created.
	/// </summary>
	private static readonly int SCREEN_WIDTH = 320;
	private static readonly int SCREEN_HEIGHT = 480;
	private static readonly string MINIMAP_LAYER = "Minimap";

	[SerializeField]
	private TextAsset tiledXml = null;

	[SerializeField]
	private TileMap tileMap = null;

	[SerializeField]
	private GameObject emptySlotPrefab = null;

	[SerializeField]
	private GameObject roadPrefab = null;

	[SerializeField]
	private GameObject tileMapBatcher = null;

	[SerializeField]
	private GameObject miniMapBatcher = null;

	[SerializeField]
	private bool renderGizmo = true;

	[SerializeField]
	private bool renderTileMapBoundsGizmo = true;

	[SerializeField]
	private bool shouldGenerateRoad = true;

	/// <summary>
	/// Shared by everything here. It is reset in SetTileMap and is used by the resolvers, the
	/// bounds, the instantiation steps and pathManager.Load.
	/// </summary>
	[SerializeField]
	private TileMapDimension mapDimension = new TileMapDimension ( SCREEN_WIDTH, SCREEN_HEIGHT );

	[SerializeField]
	private PathManager pathManager = null;

	/// <summary>
	/// World-space box around the CameraBounds objects; it stays a zero-size box at the origin when
	/// there are none.
	/// </summary>
	[SerializeField]
	private Bounds tileMapBounds;

	private Transform selfTransform;

	[SerializeField]
	private GameObject mapObjectsRoot = null;

	[SerializeField]
	private GameObject enemyStartView = null;
	
	[SerializeField]
	private GameObject enemyGoalView = null;

	/// <summary>
	/// Created lazily in OnDrawGizmos, so it stays null until gizmos are drawn; SetTileMap resets
	/// it only if it exists.
	/// </summary>
	private TileMapGizmo mapGizmo;

	public TextAsset TiledXml
	{
		get
		{
			return tiledXml;
		}
	}

	public TileMapDimension TileMapDimension
	{
		get
		{
			return mapDimension;
		}
	}

	/* MonoBehaviour */

	private void Awake ()
	{
		RegisterQueryResolvers ();
	}

	private void RegisterQueryResolvers ()
	{
		// Each path resolver converts the "WorldPosition" parameter to tile coordinates through
		// the current map dimension before asking pathManager.
		QuerySystem.RegisterResolver ( "HasPath", ( IQueryRequest request, IMutableQueryResult result ) => {
			Vector3 worldPosition = request.GetParameter< Vector3 > ( "WorldPosition" );
			IntVector2 pos = mapDimension.ResolveWorldToTile ( worldPosition );
			result.Set ( pathManager.HasPath ( pos ) );
		} );
		QuerySystem.RegisterResolver ( "GetPathTile", ( IQueryRequest request, IMutableQueryResult result ) => {
			Vector3 worldPosition = request.GetParameter< Vector3 > ( "WorldPosition" );
			IntVector2 pos = mapDimension.ResolveWorldToTile ( worldPosition );
			result.Set ( pathManager.GetPathTile ( pos ) );
		} );
		QuerySystem.RegisterResolver ( "GetTileMapParser", ( IQueryRequest request, IMutableQueryResult result ) => {
			// Lets callers obtain this component through the query system.
			result.Set ( this );
		} );
	}

	private void OnDestroy ()
	{
		RemoveQueryResolvers ();
	}

	private void RemoveQueryResolvers ()
	{
		// These names must match the ones registered in Awake.
		QuerySystem.RemoveResolver ( "HasPath" );
		QuerySystem.RemoveResolver ( "GetPathTile" );
		QuerySystem.RemoveResolver ( "GetTileMapParser" );
	}

	private void Start ()
	{
		PlayMakerFSM.BroadcastEvent ( EVENT_START_LEVEL );
	}

	public void SetTileMap ( TileMap tileMap )
	{
		Assertion.AssertNotNull ( tileMap );

		this.tileMap = tileMap;
		// The dimension is reset before GenerateMapBounds, because the bounds are computed with
		// ResolveWorldPosition.
		mapDimension.Reset ( tileMap );
		if ( mapGizmo != null )
		{
			mapGizmo.Reset ( tileMap );
		}
		GenerateMapBounds ();
	}
	
	private void GenerateMapBounds ()
	{
		// The box starts as a point at the origin, and Encapsulate only grows it, so the origin
		// stays inside. For example, corners resolving to (1,1) and (5,5) give a box from (0,0) to
		// (5,5).
		tileMapBounds = new Bounds ( Vector3.zero, Vector3.zero );
		
		TiledObjectGroup objectsGroup = tileMap.GetObjectGroup ( "Objects" );
		Assertion.AssertNotNull ( objectsGroup, "objectsGroup" );
		foreach ( TiledObject tiledObject in objectsGroup.Objects )
		{
			// Every object named CameraBounds widens the box, so several of them are merged into
			// one box.
			if ( "CameraBounds".Equals ( tiledObject.Name ) )
			{
				IntVector2 cameraBoundsTopLeftPos = tiledObject.TopLeftPosition;
				tileMapBounds.Encapsulate ( mapDimension.ResolveWorldPosition ( cameraBoundsTopLeftPos ) );
				// The bottom-right corner is the top-left corner plus the width and height, in the
				// object's units, and is then resolved to world space like the top-left corner.
				IntVector2 cameraBoundsBottomRightPos = new IntVector2 ( cameraBoundsTopLeftPos.x, cameraBoundsTopLeftPos.y );
				cameraBoundsBottomRightPos.x += tiledObject.Width;
				cameraBoundsBottomRightPos.y += tiledObject.Height;
				tileMapBounds.Encapsulate ( mapDimension.ResolveWorldPosition ( cameraBoundsBottomRightPos ) );
			}
		}
	}

	public Bounds TileMapBounds
	{
		get
		{
			return tileMapBounds;
		}
	}

	public bool IsInsideMap ( Vector3 pos )
	{
		// The position must belong to the map...
		if ( pos.x < tileMapBounds.min.x || pos.x > tileMapBounds.max.x )
		{
			return false;
		}
		if ( pos.y < tileMapBounds.min.y || pos.y > tileMapBounds.max.y )
		{
			return false;
		}

		// ...and must be a path that is not a start tile
		IntVector2 tilePos = mapDimension.ResolveWorldToTile ( pos );
		if ( ! pathManager.HasPath ( tilePos ) )
		{
			return false;
		}
		PathTile pathTile = pathManager.GetPathTile ( tilePos );
		int pathDescription = pathTile.PathDescription;
		// Start tiles have paths but are still rejected.
		if ( pathDescription == PathDescription.START_1.TiledValue ||
			pathDescription == PathDescription.START_2.TiledValue ||
			pathDescription == PathDescription.START_3.TiledValue ||
			pathDescription == PathDescription.START_4.TiledValue ||
			pathDescription == PathDescription.START_5.TiledValue )
		{
			return false;
		}
		
		return true;
	}

	// This is from the editor,
	// for previewing the parsed tile map
	private void OnDrawGizmos ()
	{
		if ( mapGizmo == null )
		{
			// The gizmo is created on the first gizmo pass, and the dimension is reset with it
			// when a map is already assigned.
			mapGizmo = new TileMapGizmo ( SCREEN_WIDTH, SCREEN_HEIGHT, transform );
			// Might be null if loading the scene for the first time.
			if ( tileMap != null )
			{
				mapGizmo.Reset ( tileMap );
				mapDimension.Reset ( tileMap );
			}
		}
		if ( renderGizmo )
		{
			mapGizmo.Draw ();
		}
		if ( renderTileMapBoundsGizmo )
		{
			RenderTileMapBounds ();
		}
	}

	private void RenderTileMapBounds ()
	{
		Vector3 p1 = tileMapBounds.min;
		Vector3 p2 = tileMapBounds.max;

		Vector3 topLeft = new Vector3 ( p1.x, p2.y, 0 );
		Vector3 topRight = new Vector3 ( p2.x, p2.y, 0 );
		Vector3 botLeft = new Vector3 ( p1.x, p1.y, 0 );
		Vector3 botRight = new Vector3 ( p2.x, p1.y, 0 );
		
		Gizmos.DrawLine ( topLeft, topRight );
		Gizmos.DrawLine ( topRight, botRight );
		Gizmos.DrawLine ( botRight, botLeft );
		Gizmos.DrawLine ( botLeft, topLeft );
	}

	public TileMap TileMap
	{
		get
		{
			return tileMap;
		}
	}
	
	public void InstantiateObjects ()
	{
		// Destroying the previous root, together with everything under it, makes repeated calls
		// replace objects rather than duplicate them.
		if ( mapObjectsRoot != null )
		{
			DestroyImmediate ( mapObjectsRoot );
		}
		mapObjectsRoot = new GameObject ( "MapObjects" );
		mapObjectsRoot.transform.parent = transform;
		
		// Tiled objects are created first, then the road and minimap views; the path manager is
		// loaded last with the same map and dimension.
		InstantiateTiledObjects ();
		CreatePathView ();
		CreateMiniMapView ();

		Assertion.AssertNotNull ( pathManager );
		pathManager.Load ( tileMap, mapDimension );
	}

	private void CreatePathView ()
	{
		if ( tileMapBatcher != null )
		{
			DestroyImmediate ( tileMapBatcher );
		}

		// An existing batcher is destroyed even when road generation is off, so no old road
		// remains.
		if ( ! shouldGenerateRoad )
		{
			return;
		}
		
		tileMapBatcher = new GameObject ( "TileMapBatcher" );
		tileMapBatcher.transform.parent = transform;
		tk2dStaticSpriteBatcher staticBatcher = tileMapBatcher.AddComponent< tk2dStaticSpriteBatcher >();
		
		TileLayer layer = tileMap.GetLayer ( "PathView" );
		for ( int i = 0 ; i < layer.Width ; ++i )
		{
			for ( int j = 0 ; j < layer.Height ; ++j )
			{
				int tiledValue = layer.GetValueAt ( i, j );
				TileDescription description = TileDescription.ConvertToTileDescription ( tiledValue );
				// Only cells that convert to PATH_VIEW get a road prefab.
				if ( description == TileDescription.PATH_VIEW )
				{
					GameObject instantiated = InstantiatePathView ( new IntVector2 ( i, j ) );
					Transform instantiatedTransform = instantiated.transform;
					instantiatedTransform.parent = tileMapBatcher.transform;
				}
			}
		}
	}
	
	private void CreateMiniMapView ()
	{
		if ( miniMapBatcher != null )
		{
			DestroyImmediate ( miniMapBatcher );
		}
		
		miniMapBatcher = new GameObject ( "MiniMapBatcher" );
		// The batcher and each road under it are put on the minimap layer one by one, since Unity
		// does not pass a parent's layer down to its children.
		miniMapBatcher.layer = LayerMask.NameToLayer ( MINIMAP_LAYER );
		miniMapBatcher.transform.parent = transform;
		tk2dStaticSpriteBatcher staticBatcher = miniMapBatcher.AddComponent< tk2dStaticSpriteBatcher >();
		
		TileLayer layer = tileMap.GetLayer ( "PathView" );
		for ( int i = 0 ; i < layer.Width ; ++i )
		{
			for ( int j = 0 ; j < layer.Height ; ++j )
			{
				int tiledValue = layer.GetValueAt ( i, j );
				TileDescription description = TileDescription.ConvertToTileDescription ( tiledValue );
				if ( description == TileDescription.PATH_VIEW )
				{
					GameObject instantiated = InstantiatePathView ( new IntVector2 ( i, j ) );
					instantiated.layer = LayerMask.NameToLayer ( MINIMAP_LAYER );
					
					Transform instantiatedTransform = instantiated.transform;
					instantiatedTransform.parent = miniMapBatcher.transform;

					tk2dSprite sprite = instantiated.GetComponent< tk2dSprite >();
					Color color = sprite.color;
					// An alpha of 0.25 makes the minimap roads translucent.
					color.a = 0.25f;
					sprite.color = color;
				}
			}
		}
	}

	private void InstantiateTiledObjects ()
	{
		TiledObjectGroup objectsGroup = tileMap.GetObjectGroup ( "Objects" );
		foreach ( TiledObject tiledObject in objectsGroup.Objects )
		{
			// EmptySlot objects still go on to InstantiatePositionObject, so one object can
			// produce both a slot and a position object.
			if ( "EmptySlot".Equals ( tiledObject.Name ) )
			{
				InstantiateEmptySlot ( tiledObject );
			}
			InstantiatePositionObject ( tiledObject );
		}
	}
	
	private void InstantiatePositionObject ( TiledObject obj )
	{
		if ( obj.HasProperty ( USAGE_PROPERTY ) && POSITION_USAGE.Equals ( obj.GetProperty ( USAGE_PROPERTY ) ) )
		{
			GameObject gameObj = new GameObject ( obj.Name );
			gameObj.transform.parent = mapObjectsRoot.transform;
			// The new object is placed at the world position of the object's center.
			gameObj.transform.position = mapDimension.ResolveWorldPosition ( obj.CenterPosition );

			// Each call adds its prefab only if "instantiate" equals its value, so an object gets
			// at most one of the Start or Goal views.
			InstantiateChildObject ( obj, gameObj, INSTANTIATE_PROPERTY, START, enemyStartView, ZLayers.GROUND_UI );
			InstantiateChildObject ( obj, gameObj, INSTANTIATE_PROPERTY, GOAL, enemyGoalView, ZLayers.GROUND_UI );
		}
	}

	private void InstantiateChildObject ( TiledObject obj, GameObject parent, string propKey, string propValue, GameObject prefab, float zPos )
	{
		Assertion.AssertNotEmpty ( propKey );
		if ( ! obj.HasProperty ( propKey ) )
		{
			return;
		}
		Assertion.AssertNotEmpty ( propValue );
		if ( ! propValue.Equals ( obj.GetProperty ( propKey ) ) )
		{
			return;
		}
		Assertion.AssertNotNull ( prefab );
		GameObject child = ( GameObject ) Instantiate ( prefab );
		child.transform.parent = parent.transform;
		// The child keeps the parent's x and y and takes only its own z.
		child.transform.localPosition = new Vector3 ( 0, 0, zPos );
	}

	private void InstantiateEmptySlot ( TiledObject tiledObject )
	{
		Vector3 pos = mapDimension.ResolveWorldPosition ( tiledObject.CenterPosition );
		// z is overridden with the empty-slot layer depth.
		pos.z = ZLayers.EMPTY_SLOT;
		GameObject instantiatedEmptySlot = ( GameObject ) Instantiate ( emptySlotPrefab, pos, Quaternion.identity );
		instantiatedEmptySlot.transform.parent = mapObjectsRoot.transform;
	}

	private GameObject InstantiatePathView ( IntVector2 pos )
	{
		// The road is placed at the tile's world center with no rotation; the caller parents it.
		Vector3 pathPos = mapDimension.ResolveTileCenterWorldPosition ( pos.x, pos.y );
		return ( GameObject ) Instantiate ( roadPrefab, pathPos, Quaternion.identity );
	}

	public GameObject TileMapBatcher
	{
		get
		{
			return tileMapBatcher;
		}
	}

	public GameObject MiniMapBatcher
	{
		get
		{
			return miniMapBatcher;
		}
	}
	
	public Vector3 GetMapObjectWorldCenter ( string name )
	{
		// Searches the direct children of the root by name. These names come from
		// InstantiatePositionObject, so InstantiateObjects must have run first.
		Transform trans = mapObjectsRoot.transform.FindChild ( name );
		Assertion.AssertNotNull ( trans );
		return trans.position;
	}

	public bool ShouldGenerateRoad
	{
		get
		{
			return shouldGenerateRoad;
		}
	}
}
