using System;
using System.Collections.Generic;
using Common;
using Common.Notification;
using Game;
using UnityEngine;

/// <summary>
/// Keeps the list of live crawlers up to date from notifications. CrawlerInstantiated adds a
/// crawler, and CrawlerReachedGoal or CrawlerDied removes one. When a removal empties the list, the
/// manager sends CrawlersEmpty to an EmptyCrawlerManagerBehaviour state machine. Level warning
/// notifications are forwarded to that machine as well, and Update ticks it every frame. Other code
/// visits crawlers through the Process methods, which stop as soon as the processor returns true.
/// </summary>
public class CrawlerManager : MonoBehaviour, NotificationHandler
{
    public delegate bool CrawlerProcessor(Crawler crawler);

    private static int MAX_NUM_CRAWLER = 55;

    [SerializeField]
    private List<Crawler> crawlerList = new List<Crawler>();

    [SerializeField]
    private CrawlerDiscoveryManagerView discoveryManager;

    [SerializeField]
    private int maxNumCrawlers;

    private Common.Utils.SimpleList<Crawler> traversalTemporaryList = new Common.Utils.SimpleList<Crawler>();

    /// <summary>
    /// State machine that counts down once no crawlers remain; it only advances because Update
    /// forwards each frame.
    /// </summary>
    private EmptyCrawlerManagerBehaviour emptyCrawlerBehaviour;

    private void Awake()
    {
        Assertion.AssertNotNull(this.discoveryManager);
        this.emptyCrawlerBehaviour = new EmptyCrawlerManagerBehaviour();
        FrequentNotifications.AddHandler(this);
    }

    private void OnDestroy()
    {
        FrequentNotifications.RemoveHandler(this);
    }

    private void Update()
    {
        this.emptyCrawlerBehaviour.Update();
    }

    public string GetNotificationHandlerId()
    {
        return "CrawlerManager";
    }

    public void HandleNotification(Notification notification)
    {
        switch (notification.GetId())
        {
            case "CrawlerInstantiated":
                this.Manage(notification);
                return;
            case "CrawlerReachedGoal":
            case "CrawlerDied":
                {
                    GameObject crawlerObject = (GameObject)notification.GetParameter("CrawlerObject");
                    Crawler crawler = crawlerObject.GetComponent<Crawler>();
                    Assertion.AssertNotNull(crawler);
                    this.crawlerList.Remove(crawler);
                    // The empty event fires only when a removal leaves the list empty; adding a
                    // crawler never sends it.
                    if (this.crawlerList.Count <= 0)
                    {
                        this.emptyCrawlerBehaviour.SendEvent("CrawlersEmpty");
                        return;
                    }
                    break;
                }
            case "ReclaimObjects":
                this.Reclaim();
                return;
            case "LevelWarningStarted":
                this.emptyCrawlerBehaviour.SendEvent("LevelWarningStarted");
                return;
            case "LevelWarningEnded":
                this.emptyCrawlerBehaviour.SendEvent("LevelWarningEnded");
                return;
            default:
                return;
        }
    }

    private void Manage(Notification notification)
    {
        GameObject crawlerObject = (GameObject)notification.GetParameter("CrawlerObject");
        Crawler crawler = crawlerObject.GetComponent<Crawler>();
        Assertion.AssertNotNull(crawler);
        this.crawlerList.Add(crawler);
        this.emptyCrawlerBehaviour.SendEvent("CrawlerAdded");
        // Each created crawler's unit name is passed on to the discovery view, which forwards it
        // so the game can record the crawler type as seen.
        this.discoveryManager.NotifyCrawlerCreated(crawler.CachedUnit.UnitData.Name);
    }

    /// <summary>
    /// Kill only detaches each crawler from combat. The list is then emptied directly, without
    /// CrawlersEmpty being sent.
    /// </summary>
    private void Reclaim()
    {
        foreach (Crawler current in this.crawlerList)
        {
            current.Kill();
        }
        this.crawlerList.Clear();
    }

    public void ProcessCrawlersInRange(Building building, Processor<Crawler> processor)
    {
        int count = this.crawlerList.Count;
        for (int i = 0; i < count; i++)
        {
            Crawler crawler = this.crawlerList[i];
            // Vision range is decided by the building, and the loop stops at the first crawler for
            // which the processor returns true.
            if (building.IsWithinVisionRange(crawler.SelfTransform.position) && processor.Process(crawler))
            {
                break;
            }
        }
    }

    public void ProcessCrawlersInRange(Game.Tile.TileMapDimension mapDimension, Vector3 worldPosition, int tileRadius, Processor<Crawler> processor)
    {
        // Range is measured in tiles and converted to world units. For example, tileRadius 3 with
        // HorizontalUnit 0.5 gives a radius of 1.5 and a squared radius of 2.25. Zeroing z on both
        // points makes only the x/y distance count, and the tolerant compare keeps crawlers lying
        // exactly on the edge.
        float radius = tileRadius * mapDimension.HorizontalUnit;
        float radiusSqr = radius * radius;
        worldPosition.z = 0f;
        int count = this.crawlerList.Count;
        for (int i = 0; i < count; i++)
        {
            Crawler crawler = this.crawlerList[i];
            Vector3 position = crawler.CachedUnit.ViewCenterTransform.position;
            position.z = 0f;
            float sqrMagnitude = (worldPosition - position).sqrMagnitude;
            if (Comparison.TolerantLesserThanOrEquals(sqrMagnitude, radiusSqr) && processor.Process(crawler))
            {
                break;
            }
        }
    }

    public void ProcessCrawlers(CrawlerManager.CrawlerProcessor processor)
    {
        // Copying into the temporary list first means the processor can change crawlerList, for
        // example by causing a crawler to be removed, without disturbing this traversal.
        this.traversalTemporaryList.Clear();
        foreach (Crawler current in this.crawlerList)
        {
            this.traversalTemporaryList.Add(current);
        }
        int count = this.traversalTemporaryList.Count;
        for (int i = 0; i < count; i++)
        {
            if (processor(this.traversalTemporaryList[i]))
            {
                break;
            }
        }
    }
}
