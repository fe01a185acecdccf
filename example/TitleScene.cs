/*
 * Assembles the boot scene's root objects in order through SceneBuilder, passing each component
 * its settings as alternating name and value arguments. ProfileScene.Build runs in the middle of
 * Build, so its objects come after the game variables and before the input layers. The title
 * controller is created last and is linked to the title input layer, the overlay sprite and the
 * background view made just before it.
 */
using Game;
using Game.Input;
using UnityEngine;

namespace Example {
    /// <summary>The boot and title scene: time references, game variables, input layers, the title screen.</summary>
    public static class TitleScene {
        /// <summary>
        /// The layer object's name and the controller's inputLayerName both use this constant, so
        /// the two always match.
        /// </summary>
        public const string TITLE_INPUT_LAYER = "TitleInputLayer";

        public static void Build(SceneBuilder scene) {
            SceneBuilder.Add<TimeReferenceManager>(scene.Root("TimeReferenceManager"));
            // The values are a flat list of key and value strings, paired up by Variables.
            SceneBuilder.Add<GameVariablesComponent>(scene.Root("GameVariables"), "variables", Variables(
                "BuildNumber", "1", "BgmOn", "true", "MaxPlayerLife", "10", "MaxAvailableLevel", "30",
                "OverrideMaxLevel", "false", "MaxLevel", "1", "ClearPurchases", "false", "FreezeCooldown", "5", "DamageAllCooldown", "5"));
            ProfileScene.Build(scene);

            SceneBuilder.Add<InputLayerStack>(scene.Root("InputLayerStack"));
            GameObject layers = scene.Root("InputLayers");
            // Only the lock layer is made modal here; the title layer keeps its defaults.
            SceneBuilder.Add<InputLayer>(SceneBuilder.Child("LockInputLayer", layers), "modal", true);
            SceneBuilder.Add<InputLayer>(SceneBuilder.Child(TITLE_INPUT_LAYER, layers));

            SceneBuilder.Add<GameSystem>(scene.Root("GameSystem"));
            SceneBuilder.Add<GameSwarmItemManager>(scene.Root("GameSwarmItemManager"));
            SceneBuilder.Add<ScreenStateManager>(scene.Root("ScreenStateManager"));

            GameObject buildNumber = scene.Root("BuildNumber");
            // The text mesh is added to the same object and handed to the view as its label.
            SceneBuilder.Add<BuildNumberView>(buildNumber, "label", SceneBuilder.Add<tk2dTextMesh>(buildNumber));

            GameObject title = scene.Root("Title");
            GameObject view = SceneBuilder.Child("TitleView", title);
            SceneBuilder.Add<tk2dSprite>(view).SetSprite("TitleBackground");
            tk2dSprite overlay = SceneBuilder.Add<tk2dSprite>(SceneBuilder.Child("TitleOverlay", title));
            overlay.color = Color.black;
            SceneBuilder.Add<TitleController>(title, "inputLayerName", TITLE_INPUT_LAYER, "overlaySprite", overlay,
                "view", view, "scenesToLoad", new[] { "LevelSelect" });
        }

        /// <summary>
        /// An even index is a key and the next string is its value. Length / 2 rounds down, so with
        /// an odd count the last key is dropped: 5 strings give 2 variables.
        /// </summary>
        public static GameVariablesComponent.Variable[] Variables(params string[] pairs) {
            GameVariablesComponent.Variable[] variables = new GameVariablesComponent.Variable[pairs.Length / 2];
            for (int i = 0; i < variables.Length; ++i) {
                variables[i] = new GameVariablesComponent.Variable { key = pairs[2 * i], value = pairs[2 * i + 1] };
            }
            return variables;
        }
    }
}
