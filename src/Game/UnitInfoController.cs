/*
 * Drives the unit info panel from notifications. Opening pushes an input layer and can switch to a
 * section, and closing hides the panel and pops the layer one frame later. The Defenders and
 * Invaders tabs swap content and the toggle group. "ShowUnitDetails" fills detailsView and moves
 * the selector highlight that matches the unit kind. Each highlight remembers its tab's last
 * selected unit and level, and switching tabs uses that memory to show the same unit again.
 * Prepare runs one frame after Awake to set up the highlights, preselect a default defender and
 * start the panel hidden.
 */
using Common.Notification;
using Game.Input;
using System.Collections;
using UnityEngine;

namespace Game {

    public class UnitInfoController: MonoBehaviour, NotificationHandler {

        /// <summary>
        /// Values of the "Section" notification parameter that Open recognises; any other value
        /// switches nothing.
        /// </summary>
        public const string DEFENDERS = "Defenders";
        public const string INVADERS = "Invaders";

        private const int DEFENDERS_TOGGLE_INDEX = 0;
        private const int INVADERS_TOGGLE_INDEX = 1;

        [SerializeField] private string inputLayerName;
        [SerializeField] private GameObject view;
        [SerializeField] private GameObject defendersContent;
        [SerializeField] private GameObject invadersContent;
        [SerializeField] private UnitDetailsView detailsView;
        [SerializeField] private DefenderUnitDetailsController defenderDetailsController;
        [SerializeField] private CrawlerUnitDetailsController crawlerDetailsController;
        [SerializeField] private Game.ToggleGroup toggleGroup;
        [SerializeField] private UnitDetailsSelectorHighlight defenderSelectorHighlight;
        [SerializeField] private UnitDetailsSelectorHighlight invaderSelectorHighlight;

        private void Awake() {
            Assertion.AssertNotEmpty(inputLayerName);
            Assertion.AssertNotNull(view);
            Assertion.AssertNotNull(defendersContent);
            Assertion.AssertNotNull(invadersContent);
            Assertion.AssertNotNull(detailsView);
            Assertion.AssertNotNull(defenderDetailsController);
            Assertion.AssertNotNull(crawlerDetailsController);
            Assertion.AssertNotNull(toggleGroup);

            // Registered for the component's whole lifetime, and OnDestroy removes it, so
            // notifications are handled even while the panel view is hidden.
            NotificationSystem.GetInstance().AddHandler(this);

            StartCoroutine(Prepare());
        }

        private IEnumerator Prepare() {
            // Waiting one frame lets the other scene components finish Awake before the highlights
            // and selectors are touched.
            yield return null;

            defenderSelectorHighlight.Init();
            invaderSelectorHighlight.Init();

            // The default defender is selected at level 1 while the view is still active, so the
            // details are filled before Hide turns the panel off.
            SelectDefender("SilverKnight", 1);
            ShowDefenders();
            Hide();
        }

        private void OnDestroy() {
            NotificationSystem.GetInstance().RemoveHandler(this);
        }

        public string GetNotificationHandlerId() {
            return "UnitInfoController";
        }

        public void HandleNotification(Notification notification) {
            switch (notification.GetId()) {
                case "OpenUnitInfo": Open(notification);
                    break;
                // Run as a coroutine so the hide and the input-layer pop happen one frame later.
                case "CloseUnitInfo": StartCoroutine(Close());
                    break;
                case "ShowInvaders":
                    // The invaders tab restores its remembered crawler only if one was chosen and
                    // it is not locked; otherwise the details view is hidden. The defenders tab
                    // below restores without a lock check.
                    if (CanShowSelectedCrawler()) {
                        ShowSelected(invaderSelectorHighlight);
                    } else {
                        detailsView.Hide();
                    }
                    ShowInvaders();
                    break;
                case "ShowDefenders":
                    ShowSelected(defenderSelectorHighlight);
                    ShowDefenders();
                    break;
                case "ShowUnitDetails":
                    ShowUnitDetails(notification);
                    break;
            }
        }

        private bool CanShowSelectedCrawler() {
            if (string.IsNullOrEmpty(invaderSelectorHighlight.SelectedUnitId)) {
                return false;
            }

            // Returns false while no crawler has been selected yet, whether the id is null or
            // empty.
            return !crawlerDetailsController.IsLocked(invaderSelectorHighlight.SelectedUnitId);
        }

        private void ShowUnitDetails(Notification notification) {
            // The notification must carry UnitId, LevelNumber and Position.
            string unitId = notification.GetParameter<string>("UnitId");
            int levelNumber = notification.GetParameter<int>("LevelNumber");
            Vector3 highlightPosition = notification.GetParameter<Vector3>("Position");
            ShowUnitDetails(unitId, levelNumber, highlightPosition);
        }

        private void ShowUnitDetails(string unitId, int levelNumber, Vector3 highlightPosition) {
            detailsView.UpdateUnitDetails(unitId, levelNumber);
            detailsView.Show();

            // The query is built in order: Start names it, AddParameter adds the unit id, and
            // Complete returns the answer typed as UnitData.
            Common.Query.IQueryRequest request = Common.Query.QuerySystem.Start("GetUnitData");
            request.AddParameter("UnitId", unitId);
            Game.Unit.UnitData unitData = Common.Query.QuerySystem.Complete<Game.Unit.UnitData>();
            // Crawlers move the invader highlight and all other units move the defender highlight,
            // which is what lets each tab restore its own last selection later.
            if (unitData.IsCrawler()) {
                invaderSelectorHighlight.Select(unitId, levelNumber, highlightPosition);
            } else {
                defenderSelectorHighlight.Select(unitId, levelNumber, highlightPosition);
            }
        }

        private void ShowSelected(UnitDetailsSelectorHighlight highlight) {
            // Does nothing while this highlight has no selection. Otherwise it passes the
            // highlight's own position, so the highlight stays where it already is.
            if (string.IsNullOrEmpty(highlight.SelectedUnitId)) {
                return;
            }

            ShowUnitDetails(highlight.SelectedUnitId, highlight.SelectedLevel, highlight.transform.position);
        }

        private void Hide() {
            view.SetActive(false);
        }

        private void Open(Notification notification) {
            // Each OpenUnitInfo pushes the layer once and each CloseUnitInfo pops it once, so the
            // two must come in pairs to keep the input stack balanced.
            InputLayerSystem.GetInstance().Push(inputLayerName);

            // Without a Section parameter, whichever tab was last shown stays visible.
            if (notification.HasParameter("Section")) {
                string section = notification.GetParameter<string>("Section");
                switch (section) {
                    case DEFENDERS:
                        // Only the defenders section looks for a UnitId parameter, and it
                        // preselects that unit at level 1.
                        ShowDefenders(notification);
                        break;
                    case INVADERS:
                        ShowInvaders();
                        break;
                }
            }

            view.SetActive(true);
        }

        private IEnumerator Close() {
            yield return null;
            Hide();
            InputLayerSystem.GetInstance().Pop(inputLayerName);
        }

        private void ShowInvaders() {
            toggleGroup.Select(INVADERS_TOGGLE_INDEX);
            invadersContent.SetActive(true);
            defendersContent.SetActive(false);
        }

        /// <summary>
        /// Without a UnitId, this only switches tabs and keeps the current defender selection.
        /// </summary>
        private void ShowDefenders(Notification notification) {
            if (notification.HasParameter("UnitId")) {
                string unitId = notification.GetParameter<string>("UnitId");
                SelectDefender(unitId, 1);
            }

            ShowDefenders();
        }

        private void ShowDefenders() {
            toggleGroup.Select(DEFENDERS_TOGGLE_INDEX);
            invadersContent.SetActive(false);
            defendersContent.SetActive(true);
        }

        private void SelectDefender(string unitId, int level) {
            // Selection goes through the defender selector for the given id and level rather than
            // calling ShowUnitDetails directly.
            UnitDetailsSelector selector = defenderDetailsController.GetSelector(unitId, level);
            selector.ShowDetails();
        }
    }
}
