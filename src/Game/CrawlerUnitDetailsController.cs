/*
 * Locks every configured unit-details selector when the component wakes, then unlocks the one
 * whose UnitId matches a "NewCrawlerDiscovered" notification's "UnitId" parameter. It registers
 * with the notification system in Awake and unregisters in OnDestroy, so notifications are handled
 * only between those two calls. Selectors are found by a linear scan of the array, and an id with
 * no selector is ignored when unlocking.
 */
using UnityEngine;
using Common.Notification;

namespace Game
{
    /**
     * Manages the gui selectors used for viewing Crawler unit details.
     */
    public class CrawlerUnitDetailsController : MonoBehaviour, NotificationHandler
    {
        [SerializeField] private UnitDetailsSelector[] selectors;

        private void Awake()
        {
            Assertion.Assert(selectors.Length > 0);
            for (int i = 0; i < selectors.Length; ++i)
            {
                selectors[i].Lock();
            }
            NotificationSystem.GetInstance().AddHandler(this);
        }

        private void OnDestroy()
        {
            NotificationSystem.GetInstance().RemoveHandler(this);
        }

        public string GetNotificationHandlerId()
        {
            return "CrawlerUnitDetailsController";
        }

        public void HandleNotification(Notification notification)
        {
            switch (notification.GetId())
            {
                case "NewCrawlerDiscovered":
                    string unitId = notification.GetParameter<string>("UnitId");
                    Unlock(unitId);
                    break;
            }
        }

        private void Unlock(string unitId)
        {
            UnitDetailsSelector selector = FindSelector(unitId);
            if (selector != null)
            {
                selector.Unlock();
            }
        }

        /// <summary>
        /// Returns false for an id that has no selector, so a caller gets the same answer for an
        /// unknown unit as for an unlocked one.
        /// </summary>
        public bool IsLocked(string unitId)
        {
            UnitDetailsSelector selector = FindSelector(unitId);
            if (selector == null)
            {
                return false;
            }
            return selector.IsLocked();
        }

        /// <summary>
        /// The first selector whose UnitId matches wins; a second selector with the same id is
        /// never unlocked or queried. Returns null when nothing matches.
        /// </summary>
        private UnitDetailsSelector FindSelector(string unitId)
        {
            for (int i = 0; i < selectors.Length; ++i)
            {
                if (selectors[i].UnitId.Equals(unitId))
                {
                    return selectors[i];
                }
            }
            return null;
        }
    }
}
