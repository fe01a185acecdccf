/*
 * Keeps the list of defenders spawned for buildings and lets other code visit them, either all of
 * them or those within a tile radius of a point. Request creates and initialises each defender
 * through the unit manager. The ReclaimObjects and BuildingUnitRecovered notifications remove
 * defenders again, and each removal calls the defender's Kill so it drops its target.
 */
using Common;
using Common.Notification;
using Game;
using Game.Tile;
using Tweaker.Core;
using UnityEngine;

public class DefenderManager : MonoBehaviour, NotificationHandler
{
    [SerializeField]
    private UnitManager unitManager;

    private System.Collections.Generic.List<Defender> defenderList;

    private void Awake()
    {
        Assertion.AssertNotNull(unitManager);
        defenderList = new System.Collections.Generic.List<Defender>();

        FrequentNotifications.AddHandler(this);
    }

    private void OnDestroy()
    {
        FrequentNotifications.RemoveHandler(this);
    }

    /// <summary>
    /// Upgrades are queried before ResetLife, and Init ties the defender to its building before it
    /// joins the list.
    /// </summary>
    public GameObject Request(Building building, string unitName, Vector3 position)
    {
        GameObject unitGameObject = unitManager.Request(unitName, position);

        Unit unit = unitGameObject.GetComponent<Unit>();
        unit.QueryUpgrades();
        unit.ResetLife();

        Defender defender = unitGameObject.GetComponent<Defender>();
        Assertion.AssertNotNull(defender);
        defender.Init(building);

        defenderList.Add(defender);

        return unitGameObject;
    }

    /// <summary>
    /// Visits defenders in list order and stops at the first one for which the processor returns
    /// true.
    /// </summary>
    public void ProcessDefenders(Common.Processor<Defender> processor)
    {
        for (int i = 0; i < defenderList.Count; i++)
        {
            if (processor.Process(defenderList[i]))
            {
                break;
            }
        }
    }

    /// <summary>
    /// Compares squared flat-plane distances from each defender's view center. Example: tileRadius
    /// 3 with a horizontal unit of 0.5 gives a radius of 1.5, or 2.25 squared. A defender 1.4 away
    /// (1.96) is visited; one 1.6 away (2.56) is skipped.
    /// </summary>
    public void ProcessDefendersInRange(TileMapDimension mapDimension, Vector3 worldPosition, int tileRadius, Processor<Defender> processor)
    {
        worldPosition.z = 0;

        float horizontalUnit = mapDimension.HorizontalUnit;

        float radius = tileRadius * horizontalUnit;
        float radiusSqr = radius * radius;

        for (int i = 0; i < defenderList.Count; i++)
        {
            Defender defender = defenderList[i];
            Vector3 position = defender.CachedUnit.ViewCenterTransform.position;
            position.z = 0;

            float distanceSqr = (worldPosition - position).sqrMagnitude;
            if (!Comparison.TolerantLesserThanOrEquals(distanceSqr, radiusSqr))
            {
                continue;
            }

            if (processor.Process(defender))
            {
                break;
            }
        }
    }

    public string GetNotificationHandlerId()
    {
        return "DefenderManager";
    }

    public void HandleNotification(Notification notification)
    {
        switch (notification.GetId())
        {
            case "ReclaimObjects":
                {
                    Reclaim();
                    break;
                }

            case "BuildingUnitRecovered":
                {
                    TryRemoveDefender(notification);
                    break;
                }
        }
    }

    /// <summary>
    /// Every defender is killed before the list is cleared, so the loop does not change the list
    /// while it runs.
    /// </summary>
    private void Reclaim()
    {
        foreach (Defender defender in defenderList)
        {
            defender.Kill();
        }

        defenderList.Clear();
    }

    /// <summary>
    /// Objects without a Defender component are left alone.
    /// </summary>
    private void TryRemoveDefender(Notification notification)
    {
        GameObject unitGameObject = notification.GetParameter<GameObject>("UnitObject");
        Assertion.AssertNotNull(unitGameObject);
        Defender defender = unitGameObject.GetComponent<Defender>();
        if (defender != null)
        {
            RemoveDefender(defender);
        }
    }

    private void RemoveDefender(Defender defender)
    {
        defenderList.Remove(defender);
        defender.Kill();
    }
}
