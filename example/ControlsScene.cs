/*
 * Builds the controls the player uses during a level, on top of the objects CombatScene makes. It
 * finds those objects by root name: WorldResourceBank, BuildingPool, TileMapParser,
 * CrawlerManager, DefenderManager, DamageHandlers and EffectsManager. It also finds
 * TimeReferenceManager and NonConsumablePowerUpDataManager, so all of these must exist before
 * Build runs. Every part that takes touches gets a TouchInputProcessor naming one input layer and
 * a camera, and buttons post a notification when a touch is released inside them. The input layers
 * are created first and kept by name, so the target cover layer can be configured once its cancel
 * button exists.
 */
using System.Collections.Generic;
using System.Reflection;
using Game;
using UnityEngine;

namespace Example {
    /// <summary>
    /// What the player works during a level: the building selection (tabs and selectors), the building options popup
    /// (upgrade, sell, rally) with the rally listener, the HUD (pause, game speed, gold, power-up buttons with their
    /// charges), the target selector, the pause menu, and the input layers these push.
    /// </summary>
    public static class ControlsScene {
        /// <summary>
        /// These aliases keep the layer and camera names equal to those the combat and screen code
        /// use.
        /// </summary>
        public const string UI = ScreensScene.UI_CAMERA;
        public const string WORLD = ScreensScene.WORLD_CAMERA;
        public const string LEVEL_LAYER = CombatScene.BUILDING_INPUT_LAYER;
        public const string OPTIONS_LAYER = "BuildingOptionsInputLayer";
        public const string RALLY_LAYER = "SetRallyInputLayer";
        public const string RALLY_UI_LAYER = "RallyConfirmationUiInputLayer";
        public const string TARGET_LAYER = "TargetSelectorInputLayer";
        public const string TARGET_COVER_LAYER = "TargetSelectorCoverInputLayer";

        public static void Build(SceneBuilder scene) {
            GameObject layers = scene.Root("ControlsInputLayers");
            // Layers are kept by name so the target pair can be handed to TargetSelector, and the
            // cover layer's bounds and camera can be set later.
            Dictionary<string, InputLayer> layer = new Dictionary<string, InputLayer>();
            foreach (string name in new[] { BuildingSelection.LAYER_NAME, OPTIONS_LAYER, RALLY_LAYER, TARGET_LAYER, GameMenu.LAYER_NAME,
                    RALLY_UI_LAYER, TARGET_COVER_LAYER }) {
                // The rally and target covers above take only the touches on their buttons: the picker under them gets the rest.
                layer[name] = SceneBuilder.Add<InputLayer>(SceneBuilder.Child(name, layers), "modal", name != RALLY_UI_LAYER && name != TARGET_COVER_LAYER);
            }
            // The level layer is given LevelLoaded as its push notification and ReclaimObjects as
            // its pop notification.
            SceneBuilder.Add<ToggleInputLayerOnNotification>(layers, "inputLayerName", LEVEL_LAYER,
                "pushNotifications", new List<string> { "LevelLoaded" }, "popNotifications", new List<string> { "ReclaimObjects" });

            TimeReferenceManager time = scene.Find("TimeReferenceManager").GetComponent<TimeReferenceManager>();
            GameObject bank = scene.Find("WorldResourceBank");
            // The gold display reads the ResourceBank that CombatScene.Build put on this same
            // object.
            SceneBuilder.Add<WorldResourceView>(bank, "bank", bank.GetComponent<ResourceBank>(), "textMesh", SceneBuilder.Add<tk2dTextMesh>(bank));
            GameObject pool = scene.Find("BuildingPool");
            // Availability loads Data/Buildings directly, the same asset CombatScene hands the
            // building pool.
            BuildingAvailability availability = SceneBuilder.Add<BuildingAvailability>(pool, "buildingsConfigXml", (TextAsset)Resources.Load("Data/Buildings", typeof(TextAsset)));
            SceneBuilder.Add<FeatureAvailability>(scene.Root("FeatureAvailability"));
            Selection(scene.Root("BuildingSelection"), availability);
            // The rally listener reads its taps after its cancel button's and before the rally button's release activates it,
            // so neither tap is taken for a rally.
            Post(ScreensScene.Button("CancelRally", scene.Root("RallyConfirmationUi"), 1.1f, -1.7f, RALLY_UI_LAYER), "DeactivateRallySetting");
            // Rally taps are read on the rally layer through the world camera.
            GameObject rally = Processor(scene.Root("RallySetListener"), RALLY_LAYER, WORLD);
            // The one BuildingOptions built by Options is shared by the rally listener and by the
            // options buttons' listeners.
            RallySetListener(scene, rally, Options(scene.Root("BuildingOptions")));
            Hud(scene, scene.Root("Hud"), time);
            // The cancel buttons are made before the pickers under them, so a tap on one is taken before the picker's turn.
            GameObject cancel = ScreensScene.Button("CancelTarget", scene.Root("TargetCover"), 1.1f, -1.7f, TARGET_COVER_LAYER);
            Post(cancel, "CancelTargetSelection");
            EngineHost.SetField(layer[TARGET_COVER_LAYER], "touchBounds", new Collider[] { cancel.GetComponent<BoxCollider>() });
            EngineHost.SetField(layer[TARGET_COVER_LAYER], "referenceCamera", scene.Find(UI).GetComponent<Camera>());
            GameObject selector = Processor(scene.Root("TargetSelector"), TARGET_LAYER, WORLD);
            // The selector receives both target layers and a Target icon sprite on its TargetIcon
            // child.
            SceneBuilder.Add<TargetSelector>(selector, "inputLayer", layer[TARGET_LAYER], "coverInputLayer", layer[TARGET_COVER_LAYER],
                "targetRecipientIcon", Sprite("TargetIcon", selector, "Target"), "timeReferenceManager", time);

            GameObject menu = scene.Root("GameMenu");
            GameObject menuRoot = SceneBuilder.Child("GameMenuRoot", menu);
            SceneBuilder.Add<GameMenu>(menu, "uiRoot", menuRoot);
            // The three menu buttons are stacked at y 0.4, 0 and -0.4, all on the game menu layer.
            Post(ScreensScene.Button("Resume", menuRoot, 0, 0.4f, GameMenu.LAYER_NAME), "CloseGameMenu");
            Post(ScreensScene.Button("Restart", menuRoot, 0, 0, GameMenu.LAYER_NAME), "ResetLevel");
            Post(ScreensScene.Button("ToLevelSelect", menuRoot, 0, -0.4f, GameMenu.LAYER_NAME), "OpenLevelSelectTapped");
            // The pause manager holds the EffectsManager that CombatScene.Build created.
            SceneBuilder.Add<GamePauseManager>(scene.Root("GamePauseManager"), "timeReferenceManager", time,
                "effectsManager", scene.Find("EffectsManager").GetComponent<EffectsManager>());

            GameObject info = EngineHost.Prefab("UpgradeInfo");
            // Upgrade info popups are pooled, each with life, damage and rally range labels.
            SceneBuilder.Add<UpgradeInfo>(info, "lifeLabel", Label("Life", info), "damageLabel", Label("Damage", info),
                "rallyRangeLabel", Label("RallyRange", info));
            SceneBuilder.Add<UpgradeInfoController>(scene.Root("UpgradeInfoController"), "prefabManager", Pool(scene.Root("UpgradeInfoPool"), info));
            // The true argument includes inactive slots, so every EmptySlot under the parser's
            // MapObjects child is collected, shown or not.
            EmptySlot[] slots = scene.Find("TileMapParser").transform.Find("MapObjects").GetComponentsInChildren<EmptySlot>(true);
            SceneBuilder.Add<EmptySlotSet>(scene.Root("EmptySlotSet"), "slots", slots);
            // A slot or a building takes the map's 2x2 tiles (the building's touch bounds a little less, so a rally can be set
            // on the tile next to it).
            GameObject[] buildings = (GameObject[])typeof(PrefabManager).GetField("prefabs", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(scene.Find("BuildingPool").transform.Find("Buildings").GetComponent<PrefabManager>());
            foreach (EmptySlot slot in slots) {
                slot.GetComponent<BoxCollider>().size = new Vector3(0.26f, 0.26f, 1);
            }
            // This resizes the box collider that CombatScene added to the Building prefab, which
            // is both its touch bounds and its boundsShape.
            buildings[0].GetComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 1);
            SceneBuilder.Add<CallMoreWarriorsTutorial>(Sprite("Arrow", scene.Root("CallMoreWarriorsTutorial"), "CallMoreWarriors").gameObject);
        }

        /// <summary>The building selection: two tabs (knights, mages) clicked through NGUI, a selector per building, a close button.</summary>
        static void Selection(GameObject root, BuildingAvailability availability) {
            SceneBuilder.Add<NotificationSystemComponent>(root);
            GameObject ui = SceneBuilder.Child("BuildingSelectionRoot", root);
            // The loops below are fixed at two groups of two, so the groups array must keep that
            // shape.
            string[][] groups = { new[] { "SilverKnightBuilding", "DarkKnightBuilding" }, new[] { "FireMageBuilding", "FrostMageBuilding" } };
            List<BuildingSelector> selectors = new List<BuildingSelector>();
            GameObject[] items = new GameObject[2];
            for (int g = 0; g < 2; ++g) {
                items[g] = SceneBuilder.Child(g == 0 ? "KnightsItems" : "MagesItems", ui);
                for (int i = 0; i < 2; ++i) {
                    string id = groups[g][i];
                    // Selector buttons sit at x -0.2 and 0.2 (from -0.2 + 0.4 * i). The disabled
                    // sprite is the id plus Gray, for example SilverKnightBuildingGray.
                    GameObject button = ScreensScene.Button(id + "Selector", items[g], -0.2f + 0.4f * i, 0.2f, BuildingSelection.LAYER_NAME);
                    selectors.Add(SceneBuilder.Add<BuildingSelector>(button, "buildingId", id,
                        "priceLabel", Label("Price", button), "unitSprite", Sprite("Unit", button, id), "enabledUnitSprite", id,
                        "disabledUnitSprite", id + "Gray", "buttonSprite", ScreensScene.Sprite(button, "GenericButtonIdleSliced")));
                }
            }
            Post(ScreensScene.Button("CloseSelection", ui, 0.6f, 0.6f, BuildingSelection.LAYER_NAME), "CloseBuildingSelection");
            SceneBuilder.Add<UIGrid>(ui);
            // The NGUI camera is placed at z -10, and the tabs are its children.
            GameObject ngui = ScreensScene.Place(SceneBuilder.Child("NguiCamera", ui), 0, 0, -10);
            SceneBuilder.Add<Camera>(ngui);
            SceneBuilder.Add<CameraOrthoSizeSetter>(ngui);
            SceneBuilder.Add<UICamera>(ngui);
            BuildingSelectionTabManager manager = SceneBuilder.Add<BuildingSelectionTabManager>(ngui);
            BuildingSelectionTab[] tabs = new BuildingSelectionTab[2];
            for (int g = 0; g < 2; ++g) {
                // Tabs are stacked on the left at x -0.6, with y 0.4 for knights and 0.0 for mages
                // (from 0.4 - 0.4 * g).
                GameObject tab = ScreensScene.Place(SceneBuilder.Child(g == 0 ? "KnightsTab" : "MagesTab", ngui), -0.6f, 0.4f - 0.4f * g, 0);
                SceneBuilder.Add<BoxCollider>(tab).size = new Vector3(0.2f, 0.2f, 1);
                tabs[g] = SceneBuilder.Add<BuildingSelectionTab>(tab, "tabId", g == 0 ? "Knights" : "Mages", "tabManager", manager,
                    "item", items[g], "background", SceneBuilder.Add<UISprite>(tab));
            }
            // Tabs need the manager and the manager needs the tabs, so the manager is added bare
            // and its tabs, grid and disable transform are set only after the tabs exist.
            EngineHost.SetField(manager, "tabs", tabs);
            EngineHost.SetField(manager, "grid", ui.GetComponent<UIGrid>());
            EngineHost.SetField(manager, "disableTransform", root.transform);
            // BuildingSelection is added last, once its selectors exist.
            SceneBuilder.Add<BuildingSelection>(root, "buildingAvailability", availability, "uiRoot", ui, "selectors", selectors.ToArray());
        }

        /// <summary>The options popup over a building (parked off-screen when closed): upgrade above, rally left, sell right.</summary>
        static BuildingOptions Options(GameObject root) {
            SceneBuilder.Add<NotificationSystemComponent>(root);
            // The 0.8 by 0.8 box spans ±0.4 around the building, so the three 0.2 buttons at ±0.27
            // lie inside it.
            Processor(root, OPTIONS_LAYER, WORLD);
            BoxCollider box = SceneBuilder.Add<BoxCollider>(root);
            box.size = new Vector3(0.8f, 0.8f, 1);
            SceneBuilder.Add<BoundedTapProcessor>(root, "touchBounds", new Collider[] { box });
            BuildingOptions options = SceneBuilder.Add<BuildingOptions>(root);

            GameObject upgrade = WorldButton("UpgradeButton", root, 0, 0.27f);
            SceneBuilder.Add<UpgradeButton>(upgrade, "buildingOptions", options, "frontSprite", ScreensScene.Sprite(upgrade, "UpgradeFront"),
                "borderSprite", Sprite("Border", upgrade, "UpgradeBorder"), "enabledBorderSprite", "UpgradeBorder",
                "disabledBorderSprite", "UpgradeBorderDisabled", "textMesh", Label("Price", upgrade), "enableColor", Color.white,
                "disableColor", Color.gray, "iconSprite", Sprite("Icon", upgrade, "Upgrade"),
                "changeColor", SceneBuilder.Add<ChangeSpriteColorOnBoundedTouch>(upgrade, "sprite", upgrade.GetComponent<tk2dSprite>()));
            GameObject sell = WorldButton("RecoverButton", root, 0.27f, 0);
            GameObject removal = SceneBuilder.Child("RemovalIndicator", sell);
            SceneBuilder.Add<RecoverButton>(sell, "iconSprite", ScreensScene.Sprite(sell, "Sell"), "idleSpriteId", "Sell",
                "confirmationSpriteId", "SellConfirm", "removalIndicator", removal);
            SceneBuilder.Add<RallySetter>(WorldButton("RallyButton", root, -0.27f, 0));
            // Both listeners share the popup's BuildingOptions on the root.
            SceneBuilder.Add<UpgradeBuildingListener>(root, "buildingOptions", options);
            SceneBuilder.Add<RecoverBuildingListener>(root, "buildingOptions", options);
            return options;
        }

        /// <summary>The rally listener with its radius ring of pooled dots, the rally flag, the wrong-tap marks and a cancel button.</summary>
        static void RallySetListener(SceneBuilder scene, GameObject root, BuildingOptions options) {
            GameObject ring = SceneBuilder.Child("RadiusIndicator", root);
            GameObject dot = EngineHost.Prefab("RadiusDot");
            ScreensScene.Sprite(dot, "RadiusDot");
            // The radius ring uses a pool of a single dot prefab.
            SceneBuilder.Add<PrefabManager>(ring, "prefabs", new[] { dot });
            GameObject flag = SceneBuilder.Child("RallyPointIndicator", root);
            GameObject wrong = EngineHost.Prefab("WrongRallyPoint");
            // Each wrong-tap mark fades over 0.5 and is pooled under WrongRallyPointPool.
            SceneBuilder.Add<FadeThenKill>(wrong, "sprite", ScreensScene.Sprite(wrong, "WrongRallyPoint"), "fadeDuration", 0.5f);
            SceneBuilder.Add<RallySetListener>(root, "buildingOptions", options, "radiusIndicator", SceneBuilder.Add<RadiusIndicator>(ring),
                "rallyPointIndicator", SceneBuilder.Add<RallyPointIndicator>(flag, "view", ScreensScene.Sprite(flag, "RallyFlag")),
                "wrongRallyPointManager", SceneBuilder.Add<WrongRallyPointManager>(SceneBuilder.Child("WrongRallyPoints", root),
                    "pool", Pool(SceneBuilder.Child("WrongRallyPointPool", root), wrong)));
        }

        /// <summary>
        /// The HUD on the level's layer: pause, game speed, freeze and damage-all buttons with their charges, the three
        /// targeted spells (the space key fires Fireblast) and their handler.
        /// </summary>
        static void Hud(SceneBuilder scene, GameObject hud, TimeReferenceManager time) {
            // Pause and speed sit in the top row at y 1.7, and power-ups and spells in the bottom
            // row at y -1.7, with x stepping by 0.4 from -1.1 to 0.5.
            Post(ScreensScene.Button("PauseButton", hud, -1.1f, 1.7f, LEVEL_LAYER), "PauseTapped");
            GameObject speed = ScreensScene.Button("TimeScaleButton", hud, -0.7f, 1.7f, LEVEL_LAYER, false);
            SceneBuilder.Add<TimeScaler>(speed, "timeReferenceManager", time, "iconSprite", Sprite("Icon", speed, "Timescale1"),
                "backSprite", ScreensScene.Sprite(speed, "PinkBgNormal"));

            CrawlerManager crawlers = scene.Find("CrawlerManager").GetComponent<CrawlerManager>();
            // Each charged power-up keeps its bank and handler on its own root, and its button
            // reads that same bank.
            GameObject freeze = Charges(scene.Root("FreezePowerUp"), PlayerProfileProperty.FREEZE_COUNT);
            SceneBuilder.Add<FreezePowerUpHandler>(freeze, "crawlerManager", crawlers);
            PowerUp(hud, "Freeze", freeze.GetComponent<ResourceBank>(), "FreezePowerUpRequested", -1.1f);
            GameObject damageAll = Charges(scene.Root("DamageAllPowerUp"), PlayerProfileProperty.FIREBOMB_COUNT);
            SceneBuilder.Add<DamageAllPowerUpHandler>(damageAll, "crawlerManager", crawlers);
            PowerUp(hud, "DamageAll", damageAll.GetComponent<ResourceBank>(), "DamageAllPowerUpRequested", -0.7f);

            // Fireblast and Chill pass no tap notification; only Heal posts one on tap. All three
            // post their execute notification when a target is selected.
            Spell(hud, "Fireblast", null, "ExecuteShockPowerUp", -0.3f);
            Spell(hud, "Chill", null, "ExecuteChillPowerUp", 0.1f);
            Spell(hud, "Heal", "HealPowerUpSelected", "ExecuteHealPowerUp", 0.5f);
            // The key handler takes input on the level layer through the UI camera, and its
            // power-up name matches the Fireblast spell.
            SceneBuilder.Add<ExecutePowerUpOnKey>(Processor(SceneBuilder.Child("FireblastKey", hud), LEVEL_LAYER, UI), "powerUpName", "Fireblast");
            SceneBuilder.Add<TargetedPowerUpHandler>(scene.Root("TargetedPowerUpHandler"), "crawlerManager", crawlers,
                "defenderManager", scene.Find("DefenderManager").GetComponent<DefenderManager>(),
                "splashDamageHandler", scene.Find("DamageHandlers").GetComponent<SplashDamageHandler>(),
                "powerUpDataManager", scene.Find("NonConsumablePowerUpDataManager").GetComponent<NonConsumablePowerUpDataManager>());
        }

        /// <summary>A bank of power-up charges, the player's count under the profile key, shown in a text mesh.</summary>
        static GameObject Charges(GameObject go, string key) {
            SceneBuilder.Add<NotificationSystemComponent>(go);
            ResourceBank bank = SceneBuilder.Add<ResourceBank>(go);
            // The bank's count is tied to the profile key and shown in a text mesh on the same
            // object.
            SceneBuilder.Add<PlayerProfileIntResourceView>(go, "key", key, "resourceBank", bank);
            SceneBuilder.Add<TextResourceView>(go, "bank", bank, "textMesh", SceneBuilder.Add<tk2dTextMesh>(go));
            return go;
        }

        static void PowerUp(GameObject hud, string name, ResourceBank charges, string notification, float x) {
            GameObject button = ScreensScene.Button(name + "Button", hud, x, -1.7f, LEVEL_LAYER);
            SceneBuilder.Add<PowerUpButton>(button, "powerUpName", name, "resourceBank", charges,
                "backgroundSprite", ScreensScene.Sprite(button, name), "borderSprite", Sprite("Border", button, "GrayBorder"),
                "cooldownTransform", SceneBuilder.Child("Cooldown", button).transform, "idleColor", Color.white, "pressedColor", Color.gray,
                "notificationToPost", notification, "cooldownGameVariableKey", name + "Cooldown", "readyEffect", ReadyEffect(button));
        }

        static void Spell(GameObject hud, string name, string onTap, string onTargetSelect, float x) {
            GameObject button = ScreensScene.Button(name + "Button", hud, x, -1.7f, LEVEL_LAYER);
            SceneBuilder.Add<UnlimitedPowerUpButton>(button, "powerUpName", name, "backgroundSprite", ScreensScene.Sprite(button, name),
                "borderSprite", Sprite("Border", button, "GrayBorder"), "cooldownTransform", SceneBuilder.Child("Cooldown", button).transform,
                "idleColor", Color.white, "pressedColor", Color.gray, "cooldownTime", 3f, "notificationOnTap", onTap,
                "notificationOnTargetSelect", onTargetSelect, "iconId", name + "Target", "readyEffect", ReadyEffect(button));
        }

        static Effect ReadyEffect(GameObject button) {
            GameObject effect = SceneBuilder.Child("ReadyEffect", button);
            return SceneBuilder.Add<ParticleSystemEffect>(effect, "particleSystem", SceneBuilder.Add<ParticleSystem>(effect));
        }

        /// <summary>A button in the world, seen by the world camera on the options layer.</summary>
        static GameObject WorldButton(string name, GameObject parent, float x, float y) {
            GameObject go = ScreensScene.Place(SceneBuilder.Child(name, parent), x, y, 0);
            // World buttons take input on the options layer, the same layer as the popup root,
            // with a 0.2 by 0.2 box as their bounds.
            Processor(go, OPTIONS_LAYER, WORLD);
            BoxCollider box = SceneBuilder.Add<BoxCollider>(go);
            box.size = new Vector3(0.2f, 0.2f, 1);
            SceneBuilder.Add<BoundedTouchProcessor>(go, "touchBounds", new Collider[] { box });
            return go;
        }

        static GameObject Processor(GameObject go, string layer, string camera) {
            // The layer goes in as a one-item inputLayerNameList; CombatScene's slot and building
            // processors instead use inputLayerName with an empty list.
            SceneBuilder.Add<TouchInputProcessor>(go, "inputLayerNameList", new List<string> { layer }, "referenceCameraName", camera);
            return go;
        }

        static void Post(GameObject button, string notification) {
            SceneBuilder.Add<PostNotificationOnTouchReleasedInside>(button, "notificationToPost", notification);
        }

        /// <summary>
        /// Unlike CombatScene's helper, the child here is named exactly by name, and the sprite id
        /// is given separately.
        /// </summary>
        static tk2dSprite Sprite(string name, GameObject parent, string spriteName) {
            return ScreensScene.Sprite(SceneBuilder.Child(name, parent), spriteName);
        }

        static tk2dTextMesh Label(string name, GameObject parent) {
            return SceneBuilder.Add<tk2dTextMesh>(SceneBuilder.Child(name, parent));
        }

        static PrefabManager Pool(GameObject go, params GameObject[] prefabs) {
            return SceneBuilder.Add<PrefabManager>(go, "prefabs", prefabs);
        }
    }
}
