/*
 * Refreshes the popup's title and unit details when a notification arrives whose id the modal
 * prompt reports as open. The title comes from the optional "WarriorPromptTile" parameter and is
 * otherwise empty. The details view is filled from the "UnitId" parameter. The handler is
 * registered from Awake until OnDestroy.
 */
using UnityEngine;
using Game;

using Common.Notification;

namespace Game
{
    public class UnitDetailsPopup : MonoBehaviour, NotificationHandler
    {
        [SerializeField] private tk2dTextMesh titleLabel;
        [SerializeField] private UnitDetailsView detailsView;
        [SerializeField] private ModalPrompt modalPrompt;

        private void Awake()
        {
            NotificationSystem.GetInstance().AddHandler(this);
        }

        private void OnDestroy()
        {
            NotificationSystem.GetInstance().RemoveHandler(this);
        }

        public string GetNotificationHandlerId()
        {
            return "UnitDetailsPopup";
        }

        public void HandleNotification(Notification notification)
        {
            if (modalPrompt.HasOpenNotification(notification.GetId()))
            {
                UpdateView(notification);
            }
        }

        private void UpdateView(Notification notification)
        {
            if (notification.HasParameter("WarriorPromptTile"))
            {
                titleLabel.text = notification.GetParameter<string>("WarriorPromptTile");
            }
            else
            {
                titleLabel.text = string.Empty;
            }
            // maxChars is sized to the new title, so the whole title fits. An empty title gives
            // zero.
            titleLabel.maxChars = titleLabel.text.Length;
            titleLabel.Commit();

            string unitId = notification.GetParameter<string>("UnitId");
            // Details are always requested at level 1 here, whatever else the notification
            // carries.
            detailsView.UpdateUnitDetails(unitId, 1);
        }
    }

}
