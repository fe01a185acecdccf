/*
 * Builds buildings on empty slots and answers building queries. Awake parses the building XML into
 * a BuildingDataPool and registers four query resolvers, and OnDestroy removes them. LevelLoaded
 * caches the map dimension and path manager. CreateBuilding uses both, so buildings can only be
 * made after that notification. Each building gets two units from DefenderManager, and
 * ReclaimObjects kills every Building under this object.
 */
using Common.Math;
using Common.Notification;
using Common.Query;
using Game;
using Game.Tile;
using UnityEngine;

public class BuildingPool : MonoBehaviour, NotificationHandler
{
    private static readonly string BUILDING_PREFAB_NAME = "Building";
    /// <summary>
    /// Fixed id used to answer the GetCheapestBuildingPrice query.
    /// </summary>
    private const string CHEAPEST_BUILDING_ID = "SilverKnightBuilding";
    private const string TILE_MAP_PARSER = "TileMapParser";
    private const string PATH_MANAGER = "PathManager";
    private const string DEFENDER_MANAGER = "DefenderManager";

    [SerializeField]
    private PrefabManager buildingManager;
    [SerializeField]
    private PrefabManager buildingViewManager;

    [SerializeField]
    private TextAsset buildingDataXml;
    private Game.Building.BuildingDataPool dataPool;
    private TileMapDimension dimension;

    private PathManager pathManager;
    private DefenderManager defenderManager;

    private void Awake()
    {
        Assertion.AssertNotNull(buildingDataXml);
        this.dataPool = new Game.Building.BuildingDataPool(this.buildingDataXml.text);
        Assertion.AssertNotNull(this.buildingManager);
        Assertion.AssertNotNull(this.buildingViewManager);
        RegisterQueryResolvers();

        NotificationSystem.GetInstance().AddHandler(this);
    }

    private void OnDestroy()
    {
        ClearResolvers();

        NotificationSystem.GetInstance().RemoveHandler(this);
    }

    private void RegisterQueryResolvers()
    {
        // Each resolver fills the result at once from the parameters of the request. Building's
        // UpdateView depends on GetBuildingView being registered.
        QuerySystem.RegisterResolver("GetBuildingData", (request, result) =>
        {
            string buildingId = request.GetParameter<string>("BuildingId");
            result.Set(dataPool.Get(buildingId));
        });

        QuerySystem.RegisterResolver("GetBuildingView", (request, result) =>
        {
            string buildingId = request.GetParameter<string>("BuildingId");
            int levelNumber = request.GetParameter<int>("LevelNumber");
            result.Set(CreateBuildingView(buildingId, levelNumber));
        });

        QuerySystem.RegisterResolver("GetBuildingDataByUnitId", (request, result) =>
        {
            string unitId = request.GetParameter<string>("UnitId");
            result.Set(this.dataPool.GetByUnitId(unitId));
        });

        QuerySystem.RegisterResolver("GetCheapestBuildingPrice", (request, result) =>
        {
            result.Set(dataPool.Get(CHEAPEST_BUILDING_ID).BuildPrice);
        });
    }

    private void ClearResolvers()
    {
        QuerySystem.RemoveResolver("GetBuildingData");
        QuerySystem.RemoveResolver("GetBuildingView");
        QuerySystem.RemoveResolver("GetBuildingDataByUnitId");
        QuerySystem.RemoveResolver("GetCheapestBuildingPrice");
    }

    public string GetNotificationHandlerId()
    {
        return "BuildingPool";
    }

    public void HandleNotification(Notification notification)
    {
        switch (notification.GetId())
        {
            case "LevelLoaded":
                // The dimension and path manager are fetched again on each level load, because
                // they belong to the loaded level.
                dimension = Utils.GetComponent<TileMapParser>(TILE_MAP_PARSER).TileMapDimension;
                Assertion.AssertNotNull(dimension);
                pathManager = Utils.GetComponent<PathManager>(PATH_MANAGER);
                Assertion.AssertNotNull(pathManager);
                break;
            case "ReclaimObjects":
                ReclaimBuildings();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Init runs before the units are created because Init clears the unit list. The left unit is
    /// added first, so it becomes index 0 and uses respawnControllers[0].
    /// </summary>
    public void CreateBuilding(string buildingId, EmptySlot emptySlot)
    {
        GameObject buildingObject = buildingManager.Request(BUILDING_PREFAB_NAME);
        Vector3 position = emptySlot.transform.position;
        // Depth comes from the slot's y within the unit z range. The extra 0.02 sets the building
        // slightly behind units at the same y.
        position.z = dimension.GetMapZPosition(position.y, ZLayers.START_UNIT_Z, ZLayers.END_UNIT_Z);
        position.z += 0.02f;
        buildingObject.transform.position = position;
        Game.Building.BuildingData data = dataPool.Get(buildingId);
        Building newBuilding = buildingObject.GetComponent<Building>();
        Assertion.AssertNotNull(newBuilding);
        newBuilding.Init(data, dimension, pathManager, emptySlot);

        // Create the two center units
        Vector3 leftUnitPosition = position;
        // The units sit 1.5 tiles to each side and 1.5 tiles below the slot. For example, with
        // HorizontalUnit 1 and VerticalUnit 0.5, a slot at (10,5) gives (8.5,4.25) and
        // (11.5,4.25).
        leftUnitPosition.x -= (dimension.HorizontalUnit * 1.5f);
        leftUnitPosition.y -= (dimension.VerticalUnit * 1.5f);
        CreateUnit(newBuilding, data, leftUnitPosition, dimension);

        Vector3 rightUnitPosition = position;
        rightUnitPosition.x += (dimension.HorizontalUnit * 1.5f);
        rightUnitPosition.y -= (dimension.VerticalUnit * 1.5f);
        CreateUnit(newBuilding, data, rightUnitPosition, dimension);
    }

    private GameObject CreateBuildingView(string buildingId, int level)
    {
        // Prefab names are the building id followed by the level number. For example,
        // FireMageBuilding at level 2 gives "FireMageBuilding2".
        GameObject viewObject = buildingViewManager.Request(buildingId + level.ToString());
        BuildingView view = viewObject.GetComponent<BuildingView>();
        Assertion.AssertNotNull(view);
        view.Init();
        return viewObject;
    }

    private void CreateUnit(Building building, Game.Building.BuildingData data, Vector3 position, TileMapDimension dimension)
    {
        // The unit's origin tile is the tile under its spawn position, which its Rally component
        // uses together with the building and the path manager.
        GameObject unitObject = GetDefenderManager().Request(building, data.Unit, position);
        Rally unitMove = unitObject.GetComponent<Rally>();
        Assertion.AssertNotNull(unitMove);
        IntVector2 originTile = dimension.ResolveWorldToTile(position);
        unitMove.Init(building, originTile, this.pathManager, dimension);
        building.AddUnit(unitObject.GetComponent<Unit>());
    }

    private TileMapDimension ResolveDimension()
    {
        return dimension;
    }

    private DefenderManager GetDefenderManager()
    {
        // Looked up on first use and cached.
        if (defenderManager == null)
        {
            defenderManager = Utils.GetRequiredComponent<DefenderManager>(DEFENDER_MANAGER);
        }
        return defenderManager;
    }

    public int GetBuildPrice(string buildingId)
    {
        Game.Building.BuildingData data = this.dataPool.Get(buildingId);
        return data.BuildPrice;
    }

    private void ReclaimBuildings()
    {
        Building[] buildingList = GetComponentsInChildren<Building>();
        foreach (Building building in buildingList)
        {
            building.Kill();
        }
    }
}
