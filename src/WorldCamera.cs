/*
 * Positions the world camera through cameraPanning when notifications arrive. On "LevelLoaded" it
 * limits panning to the tile map's bounds and centres the camera on the map object named for the
 * start position. On "SetWorldCameraPosition" it moves to the given position exactly as passed,
 * including z.
 */
using Common.Notification;
using UnityEngine;

public class WorldCamera: BaseBehaviour, NotificationHandler {

    private const string CAMERA_START_POSITION_TILED_OBJECT = "CameraStartPosition";

    [SerializeField] private CameraPanning cameraPanning;

    private void Awake() {
        Assertion.AssertNotNull(cameraPanning);

        Common.Notification.NotificationSystem.GetInstance().AddHandler(this);
    }

    private void OnDestroy() {
        Common.Notification.NotificationSystem.GetInstance().RemoveHandler(this);
    }

    public string GetNotificationHandlerId() {
        return "WorldCamera";
    }

    public void HandleNotification(Notification notification) {
        switch (notification.GetId()) {
            case "LevelLoaded":
                SetCameraStartPositionInLevel();
                break;
            case "SetWorldCameraPosition":
                Vector3 position = notification.GetParameter<Vector3>("Position");
                cameraPanning.UpdatePosition(position);
                break;
        }
    }

    private void SetCameraStartPositionInLevel() {
        // The parser is found by the name "TileMapParser", so it has to exist when the
        // level-loaded notification arrives.
        TileMapParser tileMapParser = Utils.GetComponent<TileMapParser>("TileMapParser");
        Bounds worldBounds = tileMapParser.TileMapBounds;
        cameraPanning.Init(worldBounds);

        Vector3 center = tileMapParser.GetMapObjectWorldCenter(CAMERA_START_POSITION_TILED_OBJECT);
        // The camera's own z is kept, so only x and y come from the map object and the camera's
        // depth does not change.
        center.z = SelfTransform.position.z;
        cameraPanning.UpdatePosition(center);
    }
}
