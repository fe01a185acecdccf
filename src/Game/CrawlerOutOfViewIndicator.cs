/*
 * Shows a marker at the top or bottom edge of the HUD while its crawler is inside the tile map but
 * outside the world camera's visible bounds. Awake looks up the world and HUD cameras through the
 * query system. Init must then bind the unit view and the tile map parser. Each frame, Update
 * either hides the marker or shows it at the crawler's x on the edge nearer the crawler, flipped
 * vertically when it is at the top.
 */
using UnityEngine;
using Common;
using Common.Query;

namespace Game
{
    [RequireComponent(typeof(SwarmItem))]
    public class CrawlerOutOfViewIndicator : MonoBehaviour
    {
        [SerializeField]
        private GameObject view;
        private Transform viewTransform;

        private Camera worldCamera;
        private Camera2DVisibleBounds visibleBounds;
        private Transform worldCameraTransform;
        private float topPosition;
        private float bottomPosition;
        private static readonly Vector3 BOTTOM_SCALE = new Vector3(1f, 1f, 1f);
        private static readonly Vector3 TOP_SCALE = new Vector3(1f, -1f, 1f);
        [SerializeField]
        private TileMapParser tileMapParser;
        private UnitView unitView;
        private SwarmItem swarm;

        private void Awake()
        {
            Assertion.AssertNotNull(view);
            viewTransform = view.transform;

            worldCamera = QuerySystem.Query<Camera>("GetWorldCamera");
            Assertion.AssertNotNull(worldCamera);
            visibleBounds = worldCamera.GetComponent<Camera2DVisibleBounds>();
            Assertion.AssertNotNull(visibleBounds);

            worldCameraTransform = worldCamera.transform;

            Camera hudCamera = QuerySystem.Query<Camera>("GetWorldHudCamera");
            // Orthographic size is half the HUD camera's view height, so a size of 5 puts the
            // marker at y 5 or y -5.
            topPosition = hudCamera.orthographicSize;
            bottomPosition = -topPosition;

            swarm = GetComponent<SwarmItem>();
        }

        public void Init(UnitView unitView)
        {
            this.unitView = unitView;
            Assertion.AssertNotNull(this.unitView);

            tileMapParser = null;
            tileMapParser = QuerySystem.Query<TileMapParser>("GetTileMapParser");
            Assertion.AssertNotNull(tileMapParser);

            Hide();
        }

        private void Hide()
        {
            view.SetActive(false);
        }

        private void Update()
        {
            // Init sets the parser and unitView together, and while the parser is null the
            // indicator stays idle.
            if (tileMapParser == null)
            {
                return;
            }

            // Outside the map the marker is hidden, whatever the camera sees.
            if (!tileMapParser.IsInsideMap(unitView.SelfTransform.position))
            {
                Hide();
                return;
            }

            bool isCrawlerVisible = visibleBounds.IsVisible(unitView.PhysicalBounds);
            view.SetActive(!isCrawlerVisible);
            if (!isCrawlerVisible)
            {
                PositionView();
            }
        }

        private void PositionView()
        {
            float viewPositionY = 0f;
            // A crawler above the camera centre uses the top edge with a -1 y scale. A crawler
            // level with it or below uses the bottom edge.
            if (unitView.SelfTransform.position.y > worldCameraTransform.position.y)
            {
                viewTransform.localScale = TOP_SCALE;
                viewPositionY = topPosition;
            }
            else
            {
                viewTransform.localScale = BOTTOM_SCALE;
                viewPositionY = bottomPosition;
            }

            // Only x follows the crawler. y is pinned to the chosen edge and z is zeroed.
            Vector3 viewPosition = unitView.SelfTransform.position;
            viewPosition.y = viewPositionY;
            viewPosition.z = 0;
            viewTransform.position = viewPosition;
        }

        /// <summary>
        /// Teardown goes through the SwarmItem. The manager calls this when the crawler is removed.
        /// </summary>
        public void Kill()
        {
            swarm.Kill();
        }
    }
}
