/*
 * Points the player at an empty building slot after each building is created, as long as waves
 * have not started and the remaining world resource still covers the cheapest building. A created
 * building re-checks affordability through queries and moves this object onto the first activated
 * slot. A request to start waves sets a flag that UpdateView checks first, which keeps the object
 * hidden from then on.
 */
using Common;
using Common.Notification;
using Common.Query;
using UnityEngine;

namespace Game {
    /// <summary>
    ///     Tutorial that appear on-demand to call for more warriors.
    ///     This is one of the core part of the game design.
    /// </summary>
    public class CallMoreWarriorsTutorial : MonoBehaviour, NotificationHandler {
        private Transform cachedTransform;
        /// <summary>
        /// -1 marks the price as not yet fetched; any value that is not above zero is queried again
        /// on the next check.
        /// </summary>
        private int cheapestBuildingPrice = -1;
        private bool wavesStarted;

        void Awake() {
            cachedTransform = transform;
            Hide();
            NotificationSystem.GetInstance().AddHandler(this);
        }

        void OnDestroy() {
            NotificationSystem.GetInstance().RemoveHandler(this);
        }

        public string GetNotificationHandlerId() {
            return "CallMoreWarriorsTutorial";
        }

        public void HandleNotification(Common.Notification.Notification notification) {
            switch (notification.GetId()) {
                case "PlayerCreatedBuilding":
                    UpdateView();
                    break;
                case "StartWavesRequested":
                    wavesStarted = true;
                    Hide();
                    break;
            }
        }

        private void UpdateView() {
            if (wavesStarted) {
                return;
            }

            if (CanStillAffordABuilding()) {
                SetPositionToAvailableSlot();
                Show();
            } else {
                Hide();
            }
        }

        private void Hide() {
            gameObject.SetActive(false);
        }

        private void Show() {
            gameObject.SetActive(true);
        }

        private bool CanStillAffordABuilding() {
            if (cheapestBuildingPrice <= 0) {
                cheapestBuildingPrice = QuerySystem.Query<int>("GetCheapestBuildingPrice");
            }

            int remainingTutorialResource = QuerySystem.Query<int>("GetRemainingWorldResource");
            // Example: with 30 remaining and a cheapest price of 30 the hint still shows; with 29
            // remaining it hides.
            return remainingTutorialResource >= cheapestBuildingPrice;
        }

        private void SetPositionToAvailableSlot() {
            Vector3 availableSlotPosition =
                    QuerySystem.Query<Vector3>("GetAvailableEmptySlotPosition");
            availableSlotPosition.x += 0.06f;
            availableSlotPosition.y += 0.06f;
            // The small x and y offset shifts the hint off the slot's origin, and the fixed z
            // replaces the slot's depth.
            availableSlotPosition.z = -10.0f;
            cachedTransform.position = availableSlotPosition;
        }
    }
}
