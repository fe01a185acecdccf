/*
 * Keeps one out-of-view indicator for each crawler, driven by frequent notifications.
 * CrawlerInstantiated requests an indicator from the prefab manager and binds it to the crawler's
 * unit view. CrawlerReachedGoal and CrawlerDied kill the crawler's indicator and unmap it.
 * ReclaimObjects kills all active prefab items and clears the map. In each case the crawler is
 * found as the Crawler component on the notification's CrawlerObject parameter.
 */
using System.Collections.Generic;

using UnityEngine;

using Common;
using Common.Notification;

namespace Game
{
    public class CrawlerOutOfViewManager : MonoBehaviour, NotificationHandler
    {
        private const string OUT_OF_VIEW_PREFAB_NAME = "OutOfViewIndicator";

        [SerializeField]
        private Camera worldCamera;

        [SerializeField]
        private PrefabManager prefabManager;

        /// <summary>
        /// Keyed by the Crawler component, which must be the same object in the instantiate and
        /// removal notifications.
        /// </summary>
        private Dictionary<Crawler, CrawlerOutOfViewIndicator> viewMap;

        private void Awake()
        {
            Assertion.AssertNotNull(worldCamera);
            Assertion.AssertNotNull(prefabManager);

            viewMap = new Dictionary<Crawler, CrawlerOutOfViewIndicator>();

            // Removed again in OnDestroy, so notifications stop reaching a destroyed manager.
            FrequentNotifications.AddHandler(this);
        }

        private void OnDestroy()
        {
            FrequentNotifications.RemoveHandler(this);
        }

        public string GetNotificationHandlerId()
        {
            return "CrawlerOutOfViewManager";
        }

        public void HandleNotification(Common.Notification.Notification notification)
        {
            switch (notification.GetId())
            {
                case "CrawlerInstantiated":
                    ManageNewCrawler(notification);
                    break;

                case "CrawlerReachedGoal":
                case "CrawlerDied":
                    Remove(notification);
                    break;

                case "ReclaimObjects":
                    Reclaim();
                    break;

                default:
                    break;
            }
        }

        private void ManageNewCrawler(Common.Notification.Notification notification)
        {
            GameObject crawlerGameObject =
                (GameObject) notification.GetParameter("CrawlerObject");
            Crawler crawler = crawlerGameObject.GetComponent<Crawler>();
            Assertion.AssertNotNull(crawler);

            GameObject viewGameObject = prefabManager.Request(OUT_OF_VIEW_PREFAB_NAME);
            CrawlerOutOfViewIndicator view = viewGameObject.GetComponent<CrawlerOutOfViewIndicator>();
            view.Init(crawler.CachedUnit.View);
            // Indexer assignment overwrites any earlier entry for the same crawler rather than
            // throwing.
            viewMap[crawler] = view;
        }

        private void Remove(Common.Notification.Notification notification)
        {
            GameObject crawlerGameObject =
                (GameObject) notification.GetParameter("CrawlerObject");
            Crawler crawler = crawlerGameObject.GetComponent<Crawler>();
            Assertion.AssertNotNull(crawler);

            // A removal for a crawler with no indicator fails this assertion, and the lookup below
            // would then throw KeyNotFoundException.
            Assertion.Assert(viewMap.ContainsKey(crawler));
            viewMap[crawler].Kill();
            viewMap.Remove(crawler);
        }

        private void Reclaim()
        {
            // Kills every active item of the prefab manager rather than walking the map, then
            // empties the map.
            prefabManager.KillAllActiveItems();
            viewMap.Clear();
        }
    }
}
