/*
 * Owns the unit data pool and assembles unit objects on request. A prefab chosen by unit type is
 * placed at the given position, and a view prefab chosen by unit name is attached under it at zero
 * offset. The tile transform, the Unit component and the vision range are then set up from that
 * unit's data. The manager also answers the "GetUnitData" query, takes the tile map size from the
 * parser on "LevelLoaded", and kills every unit and pooled prefab on "ReclaimObjects". Awake
 * builds the pool, so it must run before any request.
 */
using UnityEngine;
using Game;
using Game.Unit;
using Game.Tile;
using Common.Utils;
using Common.Notification;
using Common.Query;

public class UnitManager : MonoBehaviour, NotificationHandler {
  [SerializeField]
  private PrefabManager unitPrefabManager;

  [SerializeField]
  private PrefabManager unitViewPrefabManager;

  [SerializeField]
  private TextAsset unitDataXml;
  
  [SerializeField]
  private TileMapDimension tileMapDimension;

  private UnitDataPool unitDataPool;
  private Transform selfTransform;

  private void Awake() {
    selfTransform = transform;
    
    Assertion.AssertNotNull(unitDataXml);
    unitDataPool = new UnitDataPool(unitDataXml.text);
    
    RegisterQueryResolvers();

    FrequentNotifications.AddHandler(this);
  }
  
  private void OnDestroy() {
    FrequentNotifications.RemoveHandler(this);
  }

  private void RegisterQueryResolvers() {
    QuerySystem.RegisterResolver("GetUnitData",
      delegate (IQueryRequest request, IMutableQueryResult result) {
        string unitId = request.GetParameter<string>("UnitId");
        result.Set(unitDataPool.GetUnitData(unitId));
      }
    );
  }

  /// <summary>
  /// Without a position, the unit spawns at this manager's position, which UnitStartPosition moves
  /// onto its marker in Start.
  /// </summary>
  public GameObject Request(string unitName) {
    return Request(unitName, selfTransform.position);
  }

  public GameObject Request(string unitName, Vector3 position) {
    UnitData data = unitDataPool.GetUnitData(unitName);
    // The prefab type is taken from the unit's data, so it always matches the unit's XML type.
    return Request(data.Type, unitName, position);
  }

  public GameObject Request(UnitType type, string unitName, Vector3 position) {
    // The type's text doubles as the prefab key, for example "Ranged".
    return CreateUnit(type.TextRepresentation, unitName, position);
  }

  private GameObject CreateUnit(string unitType, string unitName,
                                Vector3 position) {
    GameObject unitObject = unitPrefabManager.Request(unitType);
    unitObject.transform.position = position;

    GameObject viewObject = unitViewPrefabManager.Request(unitName);
    viewObject.transform.parent = unitObject.transform;
    viewObject.transform.localPosition = Vector3.zero;

    UnitView view = viewObject.GetComponent<UnitView>();
    view.Init();

    UnitData unitData = unitDataPool.GetUnitData(unitName);

    TileTransform tileTransform = unitObject.GetComponent<TileTransform>();
    // Uses the dimension set by the last LevelLoaded notification, or the serialized value if none
    // has arrived.
    tileTransform.Init(tileMapDimension);
    
    Unit unit = unitObject.GetComponent<Unit>();
    unit.Init(unitData, viewObject.GetComponent<UnitView>());
    // QueryUpgrades is not called here, so max life follows whatever upgrade flags the Unit
    // already holds, at level 1.
    unit.ResetLife();

    TileRange tileRange = unitObject.GetComponent<TileRange>();
    // Init sets the level to 1, so the vision range comes from level 1 data.
    tileRange.Distance = unit.LevelData.VisionRange;

    return unitObject;
  }

  public string GetNotificationHandlerId() {
    return "UnitManager";
  }

  public void HandleNotification(Notification notification) {
    string id = notification.GetId();

    switch(id) {
      case "LevelLoaded":
        TileMapParser parser = Utils.GetComponent<TileMapParser>("TileMapParser");
        tileMapDimension = parser.TileMapDimension;
        break;

      case "ReclaimObjects":
        ReclaimUnits();
        break;
    }
  }

  /// <summary>
  /// Units are killed first, which finishes their effects and kills their child swarm items; then
  /// both prefab managers kill whatever they still hold as active.
  /// </summary>
  private void ReclaimUnits() {
    Unit[] units = GetComponentsInChildren<Unit>();
    
    foreach(Unit unit in units) {
      unit.Kill();
    }
    
    unitPrefabManager.KillAllActiveItems();
    unitViewPrefabManager.KillAllActiveItems();
  }

  public int GetRewardValue(string unitName) {
    // The reward always comes from level 1 data, whatever level a unit reached.
    return unitDataPool.GetUnitData(unitName).GetLevelData(1).Reward;
  }
  
  public void PreloadUnitType(string unitType, int count) {
    unitPrefabManager.Preload(unitType, count);
  }
  
  public void PreloadUnitView(string unitName, int count) {
    unitViewPrefabManager.Preload(unitName, count);
  }
  
  public UnitData GetUnitData(string unitId) {
    return unitDataPool.GetUnitData(unitId);
  }
}
