using System.Collections.Generic;
using Game;
using UnityEngine;

namespace Example {
    /// <summary>
    /// The level select screen with the first level's comics, and the level scene: the map baked from the Tiled file,
    /// the managers the game finds by name, the unit pools, and the level processor that loads a level from data.
    /// </summary>
    public static class LevelScene {
        public const string COMICS_INPUT_LAYER = "ComicsInputLayer";
        public const string LEVEL_SELECT_INPUT_LAYER = "LevelSelectInputLayer";

        public static void Build(SceneBuilder scene) {
            GameObject select = scene.Root("LevelSelect");
            GameObject comics = Comics(select);
            SceneBuilder.Add<LevelSelectManager>(select, "levelComics", new[] { comics, null, null });
            // The buttons (45 pixels square) show while the level select is open, until a level loads, on the level
            // select's input layer; each shows once the player's max level reaches its level.
            GameObject buttons = SceneBuilder.Child("LevelButtons", select);
            for (int level = 1; level <= 30; ++level) {
                GameObject button = ScreensScene.Button("Level" + level, buttons, (50 * ((level - 1) % 6) - 117.5f) / 120f,
                    (-17.5f - 50 * ((level - 1) / 6)) / 120f, LEVEL_SELECT_INPUT_LAYER);
                button.GetComponent<BoxCollider>().size = new Vector3(0.375f, 0.375f, 1);
                SceneBuilder.Add<LevelButton>(button, "level", level);
                SceneBuilder.Add<ActivateOnMaxLevelReached>(buttons, "levelToCheck", level, "target", button);
            }
            SceneBuilder.Add<ToggleActivateOnNotification>(select, "target", buttons, "activateNotification", "OpenLevelSelect",
                "deactivateNotification", "RequestLoadLevel", "activateNotifications", new List<string>(),
                "deactivateNotifications", new List<string>(), "activatedByDefault", false);
            SceneBuilder.Add<InputLayer>(SceneBuilder.Child(COMICS_INPUT_LAYER, scene.Root("LevelInputLayers")), "modal", true);
            // The level select's layer lies with the boot scene's layers: their toggler hears RequestLoadLevel before the
            // level processor loads the level and the level's layers go on.
            GameObject layers = scene.Find("InputLayers");
            SceneBuilder.Add<InputLayer>(SceneBuilder.Child(LEVEL_SELECT_INPUT_LAYER, layers));
            SceneBuilder.Add<ToggleInputLayerOnNotification>(layers, "inputLayerName", LEVEL_SELECT_INPUT_LAYER,
                "pushNotifications", new List<string> { "OpenLevelSelect" }, "popNotifications", new List<string> { "RequestLoadLevel" });
            SceneBuilder.Add<LevelProgressDataManager>(scene.Root("LevelProgressDataManager"),
                "levelProgressionXml", Data("LevelProgression"));
        }

        public static TextAsset Data(string name) {
            return (TextAsset)Resources.Load("Data/" + name, typeof(TextAsset));
        }

        /// <summary>Three comic pages, inactive until the level select plays them.</summary>
        static GameObject Comics(GameObject parent) {
            GameObject comics = SceneBuilder.Child("Comics", parent);
            comics.SetActive(false);
            ComicPage[] pages = new ComicPage[3];
            for (int i = 0; i < pages.Length; ++i) {
                GameObject page = SceneBuilder.Child("ComicPage" + (i + 1), comics);
                pages[i] = new ComicPage();
                EngineHost.SetField(pages[i], "comicSprite", SceneBuilder.Add<tk2dSprite>(SceneBuilder.Child("Comic", page)));
                EngineHost.SetField(pages[i], "textPanelSprite", SceneBuilder.Add<tk2dSprite>(SceneBuilder.Child("Panel", page)));
                EngineHost.SetField(pages[i], "textMesh", SceneBuilder.Add<tk2dTextMesh>(SceneBuilder.Child("Text", page)));
            }
            ComicsBehaviour behaviour = SceneBuilder.Add<ComicsBehaviour>(comics, "pages", pages,
                "coverSprite", SceneBuilder.Add<tk2dSprite>(SceneBuilder.Child("Cover", comics)));
            SceneBuilder.Add<ComicsController>(comics, "behaviour", behaviour, "inputLayerName", COMICS_INPUT_LAYER,
                "levelNumberToLoad", 1, "nextButton", SceneBuilder.Child("Next", comics),
                "previousButton", SceneBuilder.Child("Previous", comics), "skipButton", SceneBuilder.Child("Skip", comics));
            return comics;
        }
    }

    /// <summary>A level button: a touch released inside it calls SelectLevel, as the button's click does in the scene.</summary>
    public class LevelButton : MonoBehaviour {
        [SerializeField] private int level;

        private void Awake() {
            GetComponent<BoundedTouchProcessor>().AddTouchReleasedInsideAction(
                () => Utils.GetRequiredComponent<LevelSelectManager>("LevelSelect").SelectLevel(level));
        }
    }
}
