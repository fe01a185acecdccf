/*
 * Runs one placed building on a map slot. It holds its level data, vision and movement radii, two
 * units with matching respawn bars, a rally point and a view for its level. BuildingPool takes a
 * pooled object, calls Init and then adds the units. Upgrade, Recover and Kill drive the rest of
 * its life, and Recover and Kill show the empty slot again and return the object through
 * SwarmItem. Each level change recomputes the radii from tile counts, resizes the sphere trigger,
 * sets every unit to the new level and swaps in a view for that level.
 */
using System.Collections.Generic;
using Velrivex.Xml;
using Common.Math;
using Common.Notification;
using Common.Query;
using Game;
using Game.Tile;
using UnityEngine;

public class Building : BaseBehaviour
{
    /// <summary>
    /// Levels are 1-based and capped at 4, so both GetLevelData and the BuildPrice+upgrade sum work
    /// with these bounds.
    /// </summary>
    private static readonly int MIN_LEVEL = 1;
    private static readonly int MAX_LEVEL = 4;
    /// <summary>
    /// Recover refunds 40% of everything spent on the building, rounded up.
    /// </summary>
    private static readonly float RECOVER_RESOURCE_PERCENTAGE = 0.4f;

    [SerializeField]
    private Collider boundsShape;
    private Game.Building.BuildingData buildingData;
    private TileMapDimension dimension;
    [SerializeField]
    private int level;
    [SerializeField]
    private List<Unit> unitList;
    [SerializeField]
    private RespawnBarController[] respawnControllers;
    private float visionRangeRadius;
    private float movementRangeRadius;
    private RallyPoint rallyPoint;
    private PathManager pathManager;
    private EmptySlot emptySlot;
    private BuildingView view;
    private SwarmItem swarmItem;
    private Game.UpgradeInfo upgradeInfo;

    private void Awake()
    {
        // Releasing a touch inside this building posts OpenBuildingOptions, which BuildingOptions
        // handles.
        BoundedTouchProcessor btProcessor = GetRequiredComponent<BoundedTouchProcessor>();
        btProcessor.AddTouchReleasedInsideAction(OpenOptions);
        rallyPoint = new RallyPoint(this);
        swarmItem = GetComponent<SwarmItem>();
        Assertion.AssertNotNull(swarmItem);
        Assertion.AssertNotNull(boundsShape);
        Assertion.Assert(respawnControllers.Length == 2);
    }

    /// <summary>
    /// Objects are reused, so Init resets all per-life state: unit list, upgrade info and respawn
    /// bars. It asserts view is null, which requires the previous life to end in Kill or Recover,
    /// since both clear view. Units are added after this through AddUnit.
    /// </summary>
    public void Init(Game.Building.BuildingData data, TileMapDimension dimension, PathManager pathManager, EmptySlot emptySlot)
    {
        this.buildingData = data;
        this.dimension = dimension;
        Assertion.AssertNotNull(this.dimension);
        this.pathManager = pathManager;
        Assertion.AssertNotNull(this.pathManager);
        this.emptySlot = emptySlot;
        Assertion.AssertNotNull(this.emptySlot);
        // The slot is hidden while the building stands and shown again by Recover or Kill.
        this.emptySlot.Deactivate();
        rallyPoint.Set(true, IntVector2.ZERO);

        Assertion.AssertNotNull(boundsShape);

        this.UnitList.Clear();
        this.upgradeInfo = null;
        for (int i = 0; i < respawnControllers.Length; i++)
        {
            respawnControllers[i].Stop();
        }
        level = MIN_LEVEL;
        Assertion.Assert(view == null);
        this.ChangeLevel();
    }

    private void ChangeLevel()
    {
        Assertion.Assert(MIN_LEVEL <= level && level <= MAX_LEVEL);
        // Ranges are stored in tiles and turned into world units. For example, a vision range of 3
        // with HorizontalUnit 0.5 gives a radius of 1.5, which also becomes the sphere trigger's
        // radius.
        visionRangeRadius = buildingData.GetLevelData(level).VisionRange * dimension.HorizontalUnit;
        SphereCollider sphere = GetRequiredComponent<SphereCollider>();
        sphere.radius = visionRangeRadius;

        movementRangeRadius = buildingData.GetLevelData(level).MovementRange * dimension.HorizontalUnit;

        foreach (Unit unit in UnitList)
        {
            unit.SetLevel(level);
        }

        UpdateView();
    }

    private void UpdateView()
    {
        // The previous level's view is returned before a new one is requested, so only one view is
        // parented to the building.
        if (view != null)
        {
            view.Kill();
            view = null;
        }
        // The query is answered at once by BuildingPool's GetBuildingView resolver, which builds a
        // view from the prefab named id+level.
        IQueryRequest request = QuerySystem.Start("GetBuildingView");
        request.AddParameter("BuildingId", BuildingId);
        request.AddParameter("LevelNumber", level);
        GameObject viewObject = QuerySystem.Complete<GameObject>();
        viewObject.transform.parent = this.transform;
        viewObject.transform.localPosition = VectorUtils.ZERO;
        this.view = viewObject.GetComponent<BuildingView>();
        Assertion.AssertNotNull(view);
    }

    /// <summary>
    /// Rally radius in world units. It reads unitList[0], so the units must already be added.
    /// </summary>
    public float RallyRadius
    {
        get
        {
            return ResolveRallyRange(buildingData, unitList[0].UnitData, level) * dimension.HorizontalUnit;
        }
    }

    /// <summary>
    /// The rally range in tiles is the building's vision range minus its unit's vision range at the
    /// same level. For example, 5 - 2 gives 3 tiles.
    /// </summary>
    public static int ResolveRallyRange(Game.Building.BuildingData buildingData, Game.Unit.UnitData unitData, int level)
    {
        return buildingData.GetLevelData(level).VisionRange - unitData.GetLevelData(level).VisionRange;
    }

    public bool IsWithinVisionRange(Vector3 position)
    {
        return IsWithinRange(position, visionRangeRadius);
    }

    public bool IsWithinVisionRange(IntVector2 tilePos)
    {
        return IsWithinVisionRange(dimension.ResolveTileCenterWorldPosition(tilePos));
    }

    public bool IsWithinMovementRange(Vector3 position)
    {
        return IsWithinRange(position, movementRangeRadius);
    }

    public bool IsWithinMovementRange(IntVector2 tilePos)
    {
        return IsWithinMovementRange(dimension.ResolveTileCenterWorldPosition(tilePos));
    }

    /// <summary>
    /// Distance is measured in the XY plane only. Both z values are zeroed because z is used for
    /// depth layering. Squared values are compared, so no square root is needed; for example, an
    /// offset of (3,4) gives 25, which is within radius 5 (25).
    /// </summary>
    private bool IsWithinRange(Vector3 position, float radius)
    {
        Vector3 thisTargetPos = SelfTransform.position;
        thisTargetPos.z = 0f;
        Vector3 otherTargetPos = position;
        otherTargetPos.z = 0f;
        float sqrDistance = (otherTargetPos - thisTargetPos).sqrMagnitude;
        return Comparison.TolerantLesserThanOrEquals(sqrDistance, radius * radius);
    }

    private void OpenOptions()
    {
        NotificationInstance notif = FrequentNotifications.Start("OpenBuildingOptions");
        notif.AddParameter("Building", this);
        FrequentNotifications.Post(notif);
    }

    public TileMapDimension Dimension
    {
        get
        {
            return dimension;
        }
    }

    public bool IsWithinBounds(Vector3 pos)
    {
        // Z is taken from this building so that a point given at another depth is still tested
        // against the XY extent of the bounds.
        pos.z = SelfTransform.position.z;
        return boundsShape.bounds.Contains(pos);
    }

    /// <summary>
    /// Needs exactly two units. The rally point is applied to both through the path manager.
    /// </summary>
    public void SetRallyPoint(bool pointsToBuilding, Vector3 rawRallyPoint)
    {
        rallyPoint.Set(pointsToBuilding, rawRallyPoint);
        Assertion.Assert(UnitList.Count == 2);
        rallyPoint.SetRallyPointsToUnits(UnitList[0], UnitList[1], pathManager);
    }

    public RallyPoint RallyPoint
    {
        get
        {
            return rallyPoint;
        }
    }

    private List<Unit> UnitList
    {
        get
        {
            if (this.unitList == null)
            {
                unitList = new List<Unit>();
            }
            return this.unitList;
        }
    }

    public void AddUnit(Unit unit)
    {
        // The unit is set to the building's current level before it is added, so units added after
        // upgrades match the level.
        unit.SetLevel(this.level);
        UnitList.Add(unit);
    }

    public void Kill()
    {
        // Every child with a SwarmItem is returned, the current view among them. That is why view
        // is then set to null without calling its Kill.
        foreach (Transform child in this.SelfTransform)
        {
            SwarmItem item = child.GetComponent<SwarmItem>();
            if (item != null)
            {
                item.Kill();
            }
        }
        this.view = null;
        this.upgradeInfo = null;
        emptySlot.Activate();
        swarmItem.Kill();
    }

    /// <summary>
    /// Must be below MAX_LEVEL. The upgrade effect is requested for both units, though
    /// PostForUpgradeVfx skips dead ones, and the upgrade is then announced with the new level.
    /// </summary>
    public void Upgrade()
    {
        Assertion.Assert(level < MAX_LEVEL);
        level++;
        ChangeLevel();
        PostForUpgradeVfx(unitList[0]);
        PostForUpgradeVfx(unitList[1]);

        NotificationInstance notif = NotificationInstance.Borrow("PlayerUpgradedBuilding");
        notif.AddParameter("Position", this.SelfTransform.position);
        notif.AddParameter("Building", this);
        notif.AddParameter("BuildingId", buildingData.Id);
        notif.AddParameter("BuildingUpgradeLevel", level);
        NotificationSystem.GetInstance().Post(notif);
    }

    private void PostForUpgradeVfx(Unit unit)
    {
        if (unit.IsDead)
        {
            return;
        }

        // The effect is parented to the unit at local origin, offset by -0.1 on z.
        Vector3 vfxPosition = VectorUtils.ZERO;
        vfxPosition.z -= 0.1f;
        NotificationInstance notif = FrequentNotifications.Start("RequestUpgradeEffect");
        notif.AddParameter("Position", vfxPosition);
        notif.AddParameter("TransformParent", unit.SelfTransform);
        FrequentNotifications.Post(notif);
    }

    public int Level
    {
        get
        {
            return level;
        }
    }

    public bool IsMaxLevel()
    {
        return level >= MAX_LEVEL;
    }

    public int UpgradePrice
    {
        get
        {
            // At max level the fixed 9999 is returned rather than reading a level beyond
            // MAX_LEVEL.
            if (IsMaxLevel())
            {
                return 9999;
            }
            Game.Building.BuildingLevelData data = buildingData.GetLevelData(level + 1);
            return data.UpgradePrice;
        }
    }

    /// <summary>
    /// The refund notification is posted first, while buildingData and level are still valid. Each
    /// unit is announced as recovered before it is killed. Finally the view and the building itself
    /// are returned.
    /// </summary>
    public void Recover()
    {
        NotificationInstance notif = FrequentNotifications.Start("BuildingRecovered");
        int overallPrice = this.ComputeOverallPrice();
        // For example, BuildPrice 57 at level 1 with upgradePrice 0 gives 57, and 57 * 0.4 = 22.8
        // rounds up to 23.
        int recoveredResource = Mathf.CeilToInt(overallPrice * RECOVER_RESOURCE_PERCENTAGE);
        notif.AddParameter("ResourceValue", recoveredResource);
        notif.AddParameter("Position", SelfTransform.position);
        notif.AddParameter("BuildingId", buildingData.Id);
        FrequentNotifications.Post(notif);

        emptySlot.Activate();

        foreach (Unit unit in unitList)
        {
            NotificationInstance notif2 = FrequentNotifications.Start("BuildingUnitRecovered");
            notif2.AddParameter("UnitObject", unit.gameObject);
            FrequentNotifications.Post(notif2);
            unit.Kill();
        }

        view.Recover();
        view = null;
        swarmItem.Kill();
    }

    /// <summary>
    /// Sums BuildPrice plus the upgradePrice of every level from 1 up to the current level,
    /// inclusive.
    /// </summary>
    private int ComputeOverallPrice()
    {
        int retVal = buildingData.BuildPrice;
        for (int i = 1; i <= level; i++)
        {
            Game.Building.BuildingLevelData data = buildingData.GetLevelData(i);
            retVal += data.UpgradePrice;
        }

        return retVal;
    }

    public string BuildingId
    {
        get
        {
            return buildingData.Id;
        }
    }

    public string UnitId
    {
        get
        {
            return buildingData.Unit;
        }
    }

    /// <summary>
    /// Setting the same instance again does nothing. A different one, or null, force-ends the
    /// current upgrade info before replacing it.
    /// </summary>
    public void SetUpgradeInfo(Game.UpgradeInfo newUpgradeInfo)
    {
        if (upgradeInfo == newUpgradeInfo)
        {
            return;
        }

        ForceEndUpgradeInfo();

        this.upgradeInfo = newUpgradeInfo;
    }

    private void ForceEndUpgradeInfo()
    {
        if (upgradeInfo != null)
        {
            upgradeInfo.ForceEnd();
            upgradeInfo = null;
        }
    }

    public int GetRallyRange(int level)
    {
        return ResolveRallyRange(buildingData, unitList[0].UnitData, level);
    }

    public Game.Unit.UnitData UnitData
    {
        get
        {
            return unitList[0].UnitData;
        }
    }

    /// <summary>
    /// The respawn bar with the same index as the dead unit is played. A unit not in the list
    /// triggers nothing.
    /// </summary>
    public void NotifyUnitDied(Unit unit)
    {
        for (int i = 0; i < unitList.Count; i++)
        {
            if (unitList[i] == unit)
            {
                respawnControllers[i].Play();
            }
        }
    }
}
