/*
 * Gives global access to the level's tile map parser and path manager. It listens for the
 * LevelLoaded notification and only then looks up both components by object name, so the accessors
 * assert until a level has loaded. GetInstance finds this manager the same way on first call and
 * caches it in a static field.
 */
using System;
using UnityEngine;

using Common;
using Common.Notification;

using Game;
using Game.Tile;

public class LevelObjectsManager : MonoBehaviour, NotificationHandler {

    private TileMapParser tileMapParser;
    private PathManager pathManager;

    private void Awake() {
        NotificationSystem.GetInstance().AddHandler(this);
    }

    private void OnDestroy() {
        NotificationSystem.GetInstance().RemoveHandler(this);
    }

    public String GetNotificationHandlerId() {
        return "LevelObjectsManager";
    }

    public void HandleNotification (Notification notification) {
        switch (notification.GetId()) {
        case "LevelLoaded":
            {
                this.tileMapParser = Utils.GetRequiredComponent<TileMapParser>("TileMapParser");
                this.pathManager = Utils.GetRequiredComponent<PathManager>("PathManager");
            }
            break;
        }
    }

    /// <summary>
    /// Cached after the first lookup; later calls skip the search.
    /// </summary>
    private static LevelObjectsManager ONLY_INSTANCE = null;
    public static LevelObjectsManager GetInstance() {
        if (ONLY_INSTANCE == null) {
            ONLY_INSTANCE = Utils.GetRequiredComponent<LevelObjectsManager>("LevelObjectsManager");
        }
        return ONLY_INSTANCE;
    }

    public TileMapParser TileMapParser {
        get {
            Assertion.AssertNotNull(this.tileMapParser);
            return this.tileMapParser;
        }
    }

    /// <summary>
    /// Reads the dimension through the parser, so it carries the same LevelLoaded precondition.
    /// </summary>
    public TileMapDimension TileMapDimension {
        get {
            Assertion.AssertNotNull(this.tileMapParser);
            return this.tileMapParser.TileMapDimension;
        }
    }

    public PathManager PathManager{
        get {
            Assertion.AssertNotNull(this.pathManager);
            return this.pathManager;
        }
    }
}
