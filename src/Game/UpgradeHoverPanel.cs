/*
 * Fills and enables a hover panel that previews the next upgrade level of the building whose
 * options are open. Awake hooks UpdateView onto the HoverProcessor's hover event and listens to
 * the building options notification system. BuildingOptionsOpened activates the hover, or
 * deactivates it when the opener building is at max level. BuildingOptionsClosed forces an
 * unhover. On each hover, the labels show the unit name at the next level and life, damage and
 * rally range as current to next.
 */
using UnityEngine;

using Common;
using Common.Notification;
using Game.Unit;

namespace Game
{
    [RequireComponent(typeof(HoverProcessor))]
    public class UpgradeHoverPanel : MonoBehaviour, NotificationHandler
    {
        [SerializeField]
        private BuildingOptions buildingOptions;

        [SerializeField]
        private NotificationSystemComponent buildingOptionsNotifSystem;

        [SerializeField]
        private SetActiveOnHover setActiveOnHover;

        [SerializeField]
        private tk2dTextMesh unitNameLabel;

        [SerializeField]
        private tk2dTextMesh lifeLabel;

        [SerializeField]
        private tk2dTextMesh damageLabel;

        [SerializeField]
        private tk2dTextMesh rallyRangeLabel;

        private void Awake()
        {
            Assertion.AssertNotNull(buildingOptions);
            Assertion.AssertNotNull(buildingOptionsNotifSystem);
            Assertion.AssertNotNull(setActiveOnHover);
            Assertion.AssertNotNull(unitNameLabel);
            Assertion.AssertNotNull(lifeLabel);
            Assertion.AssertNotNull(damageLabel);
            Assertion.AssertNotNull(rallyRangeLabel);

            HoverProcessor processor = GetComponent<HoverProcessor>();
            processor.AddHoverRoutine(UpdateView);

            buildingOptionsNotifSystem.AddHandler(this);
        }

        private void OnDestroy()
        {
            buildingOptionsNotifSystem.RemoveHandler(this);
        }

        private void UpdateView()
        {
            // A max-level building has no next level to read data for. UpdateHoverActivationState
            // also deactivates the hover for such buildings.
            if (buildingOptions.OpenerBuilding.IsMaxLevel())
            {
                return;
            }

            global::Building building = buildingOptions.OpenerBuilding;
            UnitData unitData = building.UnitData;

            int currentLevel = building.Level;
            // For example, a level 2 building previews its level 3 values.
            int nextLevel = currentLevel + 1;

            unitNameLabel.SetText(UnitDetailsView.ResolveUnitName(unitData, nextLevel));

            UnitLevelData currentLevelData = unitData.GetLevelData(currentLevel);
            UnitLevelData nextLevelData = unitData.GetLevelData(nextLevel);

            // Life 100 now and 150 next reads as "100 to 150".
            string lifeString = currentLevelData.Life.ToString()
                              + " to "
                              + nextLevelData.Life.ToString();
            lifeLabel.SetText(lifeString);

            string damageString = currentLevelData.Damage.ToString()
                                + " to "
                                + nextLevelData.Damage.ToString();
            damageLabel.SetText(damageString);

            // Rally range is asked of the building for each level, not read from the unit level
            // data.
            string rallyRangeString = building.GetRallyRange(currentLevel).ToString()
                              + " to "
                              + building.GetRallyRange(nextLevel).ToString();
            rallyRangeLabel.SetText(rallyRangeString);
        }

        public string GetNotificationHandlerId()
        {
            return "UpgradeHoverPanel";
        }

        public void HandleNotification(Notification notification)
        {
            switch (notification.GetId())
            {
                case "BuildingOptionsOpened":
                    UpdateHoverActivationState();
                    break;
                case "BuildingOptionsClosed":
                    setActiveOnHover.Unhover();
                    break;
                default:
                    break;
            }
        }

        private void UpdateHoverActivationState()
        {
            if (buildingOptions.OpenerBuilding.IsMaxLevel())
            {
                setActiveOnHover.Deactivate();
                // Unhovering as well hides a panel that is already showing when the building
                // reaches max level.
                setActiveOnHover.Unhover();
            }
            else
            {
                setActiveOnHover.Activate();
            }
        }
    }
}
