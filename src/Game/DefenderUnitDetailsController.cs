/*
 * Locks every defender selection set in Awake, unlocks the buildings available from the start, and
 * then listens for "UnlockBuilding" notifications, which unlock sets by their "BuildingId"
 * parameter. GetSelector searches every set's selectors for a unit id and level pair, so other
 * code can reach one particular selector.
 */
using UnityEngine;
using Game;

using Common.Notification;

namespace Game
{
    public class DefenderUnitDetailsController : MonoBehaviour, NotificationHandler
    {
        [SerializeField] private DefenderSelectionSet[] selectionSets;

        private void Awake()
        {
            Assertion.Assert(selectionSets.Length > 0);
            // Lock all unit details selectors for defenders initially:
            for (int i = 0; i < selectionSets.Length; ++i)
            {
                // Locking must run before the default unlocks below; in the other order the
                // default buildings would end up locked.
                selectionSets[i].Lock();
            }
            // These buildings are unlocked by default.
            Unlock("SilverKnightBuilding");
            Unlock("DarkKnightBuilding");
            NotificationSystem.GetInstance().AddHandler(this);
        }

        private void OnDestroy()
        {
            NotificationSystem.GetInstance().RemoveHandler(this);
        }

        public string GetNotificationHandlerId()
        {
            return "DefenderUnitDetailsController";
        }

        public void HandleNotification(Notification notification)
        {
            switch (notification.GetId())
            {
                case "UnlockBuilding":
                    string buildingId = notification.GetParameter<string>("BuildingId");
                    Unlock(buildingId);
                    break;
            }
        }

        /// <summary>
        /// Unlocks every set whose building id matches, not only the first one; an id that matches
        /// no set changes nothing.
        /// </summary>
        private void Unlock(string buildingId)
        {
            for (int i = 0; i < selectionSets.Length; ++i)
            {
                if (selectionSets[i].BuildingId.Equals(buildingId))
                {
                    selectionSets[i].Unlock();
                }
            }
        }

        /// <summary>
        /// Scans the sets in array order and their selectors in index order, returning the first
        /// that matches both the unit id and the level. For example, asking for level 2 skips a
        /// level 1 selector of the same unit. If nothing matches, it fails an assertion naming the
        /// id and level, then returns null.
        /// </summary>
        public UnitDetailsSelector GetSelector(string unitId, int level)
        {
            for (int i = 0; i < selectionSets.Length; ++i)
            {
                DefenderSelectionSet selectionSet = selectionSets[i];
                for (int j = 0; j < selectionSet.SelectorCount; ++j)
                {
                    UnitDetailsSelector selector = selectionSet.GetSelectorAt(j);
                    if (selector.UnitId.Equals(unitId) && selector.Level == level)
                    {
                        return selector;
                    }
                }
            }
            Assertion.Assert(false, string.Format(
                "Selector for unit: '{0}', level: {1} cannot be found", unitId, level.ToString()));
            return null;
        }
    }
}
