/*
 * Shows the name and description of a unit upgrade when told to by a notification. Awake indexes
 * the serialized upgrade entries by id and registers with the notification system, and OnDestroy
 * unregisters. An UpdateUnitUpgradeHoverInfo notification carries an UpgradeId, which is looked up
 * in that index and written to the two labels.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game
{
    public class UnitUpgradeHoverInfo : MonoBehaviour, Common.Notification.NotificationHandler
    {

        private Dictionary<string, GenericUnitUpgradeData> dataMap;

        [SerializeField]
        private GenericUnitUpgradeData[] unitUpgradeData;

        [SerializeField]
        private tk2dTextMesh upgradeNameLabel;

        [SerializeField]
        private tk2dTextMesh descriptionLabel;

        private void Awake()
        {
            Assertion.Assert(unitUpgradeData.Length > 0);
            Assertion.AssertNotNull(upgradeNameLabel);
            Assertion.AssertNotNull(descriptionLabel);

            dataMap = new Dictionary<string, GenericUnitUpgradeData>();
            for (int i = 0; i < unitUpgradeData.Length; i++)
            {
                GenericUnitUpgradeData data = unitUpgradeData[i];
                // Assigning through the indexer means a duplicate id keeps the last entry instead
                // of throwing.
                dataMap[data.Id] = data;
            }

            Common.Notification.NotificationSystem.GetInstance().AddHandler(this);
        }

        private void OnDestroy()
        {
            Common.Notification.NotificationSystem.GetInstance().RemoveHandler(this);
        }

        #region Common.Notification.NotificationHandler implementation
        
        public string GetNotificationHandlerId()
        {
            return "UnitUpgradeHoverInfo";
        }
        
        public void HandleNotification(Common.Notification.Notification notification)
        {
            // Notifications with any other id are ignored.
            switch (notification.GetId())
            {
                case "UpdateUnitUpgradeHoverInfo":
                {
                    UpdateView(notification);
                    break;
                }
            }
        }
        
        #endregion

        private void UpdateView(Common.Notification.Notification notification)
        {
            string upgradeId = notification.GetParameter<string>("UpgradeId");
            Assertion.AssertNotEmpty(upgradeId);

            // An id that is not in the serialized array throws KeyNotFoundException here.
            GenericUnitUpgradeData data = dataMap[upgradeId];

            // The upgrade's raw Id is what appears as its name.
            upgradeNameLabel.SetText(data.Id);
            descriptionLabel.SetText(data.Description);
        }
    }
}
