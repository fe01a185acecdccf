/*
 * Builds the shared screen objects of a scene: input layers, the UI camera, audio, the sound
 * toggles, keyboard shortcuts, the tutorial overlay and platform-specific objects, plus additions
 * to the level scene and its controls and the world camera rig. Most objects come from a few
 * helpers. Button places an object, gives it a touch processor on one input layer and a small box
 * collider, and Post, Toggle, Tooltip and Shortcut then hang notification components on such
 * objects. Components are filled through field name/value pairs or EngineHost.SetField. Objects
 * are wired to each other through notification names and query ids that sender and receiver must
 * spell alike. Level and Controls look up objects by name, so those objects must already exist
 * when they run.
 */
using System.Collections.Generic;
using System.Reflection;
using Game;
using UnityEngine;

namespace Example {
    /// <summary>
    /// The screens and presentation of the boot scene: the UI camera, music and sound effects, the sound buttons,
    /// keyboard shortcuts and the tutorial overlay; and what the level scene gains (Level).
    /// </summary>
    public static class ScreensScene {
        /// <summary>
        /// The camera object names are also passed as referenceCameraName to touch processors and
        /// looked up by ScreenPoint, so a rename must match everywhere.
        /// </summary>
        public const string UI_CAMERA = "UiCamera";
        public const string WORLD_CAMERA = "WorldCamera";
        /// <summary>
        /// Built as a modal layer in Build; the tutorial's OK button is the only button placed on
        /// it.
        /// </summary>
        public const string TUTORIAL_INPUT_LAYER = "TutorialInputLayer";

        public static void Build(SceneBuilder scene) {
            GameObject layers = scene.Root("ScreensInputLayers");
            SceneBuilder.Add<InputLayer>(SceneBuilder.Child(TUTORIAL_INPUT_LAYER, layers), "modal", true);

            // The UI camera sits at z = -10 while Button places everything at z = 0, so with
            // Unity's default forward along +z the buttons lie 10 units in front of it.
            GameObject camera = Place(scene.Root(UI_CAMERA), 0, 0, -10);
            SceneBuilder.Add<Camera>(camera);
            SceneBuilder.Add<CameraOrthoSizeSetter>(camera);
            SceneBuilder.Add<ResolutionFixer>(camera);
            SceneBuilder.Add<FullscreenDetector>(camera);
            // Other components reach the UI camera through the query id "GetUiCamera" rather than
            // by reference, so the id must match on both sides.
            SceneBuilder.Add<CameraQueryResolver>(camera, "queryId", "GetUiCamera");
            SceneBuilder.Add<GameAudioListener>(camera);

            Audio(scene.Root("Audio"));
            // The sound buttons and the Return shortcut are registered on the title's input layer;
            // the shortcut passes frequent = false and so gets the plain key-down component.
            SoundButtons(scene.Root("SoundButtons"), TitleScene.TITLE_INPUT_LAYER);
            Shortcut(SceneBuilder.Child("PlayShortcut", scene.Root("Shortcuts")), TitleScene.TITLE_INPUT_LAYER, false,
                KeyCode.Return, "RequestPlayGame");
            TutorialOverlay(scene);

            GameObject platform = scene.Root("PlatformObjects");
            // The tester panel is tied to the game variable "ClearPurchases" through
            // DestroyBasedOnGameVariable.
            SceneBuilder.Add<DestroyBasedOnGameVariable>(SceneBuilder.Child("TesterPanel", platform), "gameVariableName", "ClearPurchases");
            // The title's quit button, flagged for removal from phone builds (DestroyOnCertainPlatform checks only its android flag).
            GameObject quit = Post(Button("QuitButton", platform, 1.1f, -1.7f, TitleScene.TITLE_INPUT_LAYER), "QuitGame");
            SceneBuilder.Add<DestroyOnCertainPlatform>(quit, "iPhone", true);
            // The Windows options child carries DestroyOnNonWindows.
            SceneBuilder.Add<DestroyOnNonWindows>(SceneBuilder.Child("WindowsOptions", platform));
            // The credits button is an empty child here; no button components are added to it.
            SceneBuilder.Child("CreditsButton", platform);
        }

        /// <summary>MasterAudio with the game's playlists and their controllers, the music and the sound effects.</summary>
        static void Audio(GameObject audio) {
            // playlists and controllers are parallel arrays: controllers[i] is the child that
            // starts playlists[i], so both must keep the same length and order; index 2, for
            // example, makes a "BossController" child that starts "Boss".
            string[] playlists = { "NonBattle", "Battle", "Boss", "LevelFailed", "LevelCompleted" };
            string[] controllers = { "NonBattlePlaylistController", "BattlePlaylistController", "BossController",
                "LevelFailedPlaylistController", "LevelCompletedPlaylistController" };
            List<MasterAudio.Playlist> musicPlaylists = new List<MasterAudio.Playlist>();
            for (int i = 0; i < playlists.Length; ++i) {
                MasterAudio.Playlist playlist = new MasterAudio.Playlist { playlistName = playlists[i] };
                // Each playlist holds one music setting whose clip is named after the playlist
                // plus "Theme", e.g. "BattleTheme".
                playlist.MusicSettings.Add(new MasterAudio.MusicSetting { clip = EngineHost.AudioClip(playlists[i] + "Theme", 3) });
                musicPlaylists.Add(playlist);
                SceneBuilder.Add<PlaylistController>(SceneBuilder.Child(controllers[i], audio), "startPlaylistName", playlists[i]);
            }
            // MasterAudio is added after the loop so it receives the complete list of five
            // playlists.
            SceneBuilder.Add<MasterAudio>(audio, "musicPlaylists", musicPlaylists);
            SceneBuilder.Add<BgmController>(SceneBuilder.Child("Bgm", audio));

            // The SfxPlayer prefab gets its AudioSource and SfxPlayer before it is handed to the
            // pool, which is given a preload count of 4 for it.
            GameObject player = EngineHost.Prefab("SfxPlayer");
            player.AddComponent<AudioSource>();
            player.AddComponent<SfxPlayer>();
            PrefabManager pool = SceneBuilder.Add<PrefabManager>(SceneBuilder.Child("SfxPlayerPool", audio),
                "prefabs", new[] { player }, "preloadCounts", new[] { 4 });

            GameObject sfx = SceneBuilder.Child("Sfx", audio);
            // Clip arrays and clip maps are passed as fields when the controller is created;
            // single-clip fields are filled by the reflection loop below.
            SfxController controller = SceneBuilder.Add<SfxController>(sfx, "sfxPlayerPool", pool,
                "swordHitSounds", Clips("SwordHit1", "SwordHit2", "SwordHit3"),
                "crawlerReachedGoalSounds", Clips("GoalReached1", "GoalReached2"),
                "buildingCreationSounds", ClipMap(sfx, "SilverKnightBuilding", "DarkKnightBuilding"),
                "buildingUpgradeSounds", ClipMap(sfx, "SilverKnightBuilding", "DarkKnightBuilding"),
                "defenderDeathSounds", ClipMap(sfx, "SilverKnight", "DarkKnight", "BloodKnight"),
                "crawlerDeathSounds", ClipMap(sfx, "Critter", "Runner", "Roach"));
            // Runs once the component exists and sets every non-public instance field whose type
            // is exactly AudioClip to a clip named after the field itself; array and AudioClipMap
            // fields fail the type test and keep the values passed above.
            foreach (FieldInfo field in typeof(SfxController).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)) {
                if (field.FieldType == typeof(AudioClip)) {
                    field.SetValue(controller, EngineHost.AudioClip(field.Name, 0.5f));
                }
            }
        }

        static AudioClip[] Clips(params string[] names) {
            // The clips keep the order of the names, so index 0 of swordHitSounds is "SwordHit1".
            return System.Array.ConvertAll(names, name => EngineHost.AudioClip(name, 0.5f));
        }

        static AudioClipMap ClipMap(GameObject parent, params string[] ids) {
            // Each id maps to a clip named after the id plus "Sound", e.g. "Critter" to
            // "CritterSound"; every call adds another child named "ClipMap", so Sfx ends up with
            // four of them, one per map field.
            AudioClipMap.Entry[] entries = System.Array.ConvertAll(ids, id => new AudioClipMap.Entry { id = id, clip = EngineHost.AudioClip(id + "Sound", 0.5f) });
            return SceneBuilder.Add<AudioClipMap>(SceneBuilder.Child("ClipMap", parent), "entries", entries);
        }

        /// <summary>Music and sound on/off buttons: each pair swaps on the notification its button posts.</summary>
        static void SoundButtons(GameObject root, string layer) {
            // The music button and MusicOffButton share the position (1, 1.6), and their toggles
            // keep only one of them active at a time.
            GameObject music = Button("MusicButton", root, 1, 1.6f, layer);
            SceneBuilder.Add<PostNotificationsOnTouchReleasedInside>(music, "notificationsToPost", new[] { "TurnOffBgm", "ButtonClicked" });
            // The press scale runs against the "SystemTime" time reference.
            SceneBuilder.Add<ScaleOnTouchedInside>(music, "scaleTarget", music.transform, "timeReferenceName", "SystemTime");
            SceneBuilder.Add<ChangeSpriteOnBoundedTouch>(music, "sprite", Sprite(music, "MusicOn"),
                "untouchedSpriteId", "MusicOn", "touchedSpriteId", "MusicOnPressed");
            // Active by default, so music starts on: pressing it posts TurnOffBgm, which hides it
            // and shows MusicOffButton, and that button's TurnOnBgm reverses the swap.
            Toggle(music, "TurnOnBgm", "TurnOffBgm", true);
            GameObject tooltip = SceneBuilder.Child("MusicButtonTooltip", root);
            SceneBuilder.Add<tk2dTextMesh>(tooltip).text = "Music on/off";
            // The tooltip hover is attached to the music button only and listens on the same layer
            // as the button.
            Tooltip(music, tooltip, layer);

            GameObject musicOff = Button("MusicOffButton", root, 1, 1.6f, layer);
            SceneBuilder.Add<PostNotificationOnTouchReleasedInside>(musicOff, "notificationToPost", "TurnOnBgm");
            SceneBuilder.Add<ButtonView>(musicOff, "sprite", Sprite(musicOff, "MusicOff"),
                "normalSpriteId", "MusicOff", "pressedSpriteId", "MusicOffPressed");
            // Reads the ButtonView added just above, so the two Add calls must stay in this order;
            // swapped, GetComponent would find nothing.
            SceneBuilder.Add<UpdateButtonViewOnBoundedTouchEvent>(musicOff, "buttonView", musicOff.GetComponent<ButtonView>());
            Toggle(musicOff, "TurnOffBgm", "TurnOnBgm", false);

            // The sound button passes touch = false, so it gets a BoundedTapProcessor and posts
            // TurnOffSfx through PostNotificationOnTap, while the other three buttons react to a
            // touch released inside.
            GameObject sound = Button("SoundButton", root, 0.5f, 1.6f, layer, false);
            SceneBuilder.Add<PostNotificationOnTap>(sound, "notificationToPost", "TurnOffSfx");
            // Only sets the sprite; unlike the other buttons, nothing changes its look on touch.
            Sprite(sound, "SoundOn");
            Toggle(sound, "TurnOnSfx", "TurnOffSfx", true);

            GameObject soundOff = Button("SoundOffButton", root, 0.5f, 1.6f, layer);
            SceneBuilder.Add<PostNotificationOnTouchReleasedInside>(soundOff, "notificationToPost", "TurnOnSfx");
            // Turns the SoundOff sprite gray while it is pressed.
            SceneBuilder.Add<SetTk2dColorOnBoundedTouch>(soundOff, "target", Sprite(soundOff, "SoundOff"), "pressedColor", Color.gray);
            GameObject glow = SceneBuilder.Child("Glow", soundOff);
            // The glow starts hidden; the items below show it on a touch inside and hide it again
            // when the touch is released inside or moves outside.
            glow.SetActive(false);
            SceneBuilder.Add<SetActiveOnBoundedTouchEvent>(soundOff, "items", new[] {
                ActiveItem(BoundedTouchEvent.TOUCHED_INSIDE, true, glow),
                ActiveItem(BoundedTouchEvent.TOUCH_RELEASED_INSIDE, false, glow),
                ActiveItem(BoundedTouchEvent.TOUCHED_MOVED_OUTSIDE, false, glow) });
            // Inactive by default, it appears once TurnOffSfx is posted and goes away again on
            // TurnOnSfx.
            Toggle(soundOff, "TurnOffSfx", "TurnOnSfx", false);
        }

        /// <summary>A tooltip shown while the pointer hovers the target's collider.</summary>
        public static GameObject Tooltip(GameObject target, GameObject tooltip, string layer, string camera = UI_CAMERA) {
            // A separate Hover child carries its own touch processor on the given layer and
            // camera, and its HoverProcessor is bounded by the target's Collider, so the target
            // must already have one (Button adds a BoxCollider); otherwise the bounds array holds
            // null.
            GameObject hover = SceneBuilder.Child("Hover", target);
            SceneBuilder.Add<TouchInputProcessor>(hover, "inputLayerNameList", new List<string> { layer }, "referenceCameraName", camera);
            SceneBuilder.Add<HoverProcessor>(hover, "bounds", new Collider[] { target.GetComponent<Collider>() });
            // The tooltip is activated on hover and deactivated on unhover; its starting state is
            // left as the caller set it.
            SceneBuilder.Add<SetActiveOnHover>(hover, "hoverItems", new[] { HoverItem(true, tooltip) }, "unhoverItems", new[] { HoverItem(false, tooltip) });
            // The hover object is returned so a caller can reach its SetActiveOnHover, as Controls
            // does.
            return hover;
        }

        static SetActiveOnHover.ActivateItem HoverItem(bool active, GameObject target) {
            // The item's fields are set by name through EngineHost.SetField, the same pattern that
            // fills ActiveItem, ShakeParams and the shop data.
            SetActiveOnHover.ActivateItem item = new SetActiveOnHover.ActivateItem();
            EngineHost.SetField(item, "active", active);
            EngineHost.SetField(item, "target", target);
            return item;
        }

        static SetActiveOnBoundedTouchEvent.SetActiveItem ActiveItem(BoundedTouchEvent touchEvent, bool active, GameObject target) {
            SetActiveOnBoundedTouchEvent.SetActiveItem item = new SetActiveOnBoundedTouchEvent.SetActiveItem();
            EngineHost.SetField(item, "touchEvent", touchEvent);
            EngineHost.SetField(item, "active", active);
            EngineHost.SetField(item, "target", target);
            return item;
        }

        /// <summary>
        /// Both plural notification lists are passed empty, so each toggle is given just the single
        /// activate name and the single deactivate name.
        /// </summary>
        static void Toggle(GameObject go, string activate, string deactivate, bool activatedByDefault) {
            SceneBuilder.Add<ToggleActivateOnNotification>(go, "activateNotification", activate, "activateNotifications", new List<string>(),
                "deactivateNotification", deactivate, "deactivateNotifications", new List<string>(), "activatedByDefault", activatedByDefault);
        }

        /// <summary>The build-structure tutorial: an overlay on its own modal layer, an arrow on the slot to build on.</summary>
        static void TutorialOverlay(SceneBuilder scene) {
            // The tutorial target is placed at (-0.5, -0.5) and published under
            // "GetBuildStructureTutorialTarget"; the arrow below reads its position through the
            // same id, so the two strings must match.
            GameObject target = Place(scene.Root("BuildStructureTutorialTarget"), -0.5f, -0.5f, 0);
            SceneBuilder.Add<TransformQueryResolver>(target, "queryId", "GetBuildStructureTutorialTarget");
            GameObject tutorial = scene.Root("BuildStructureTutorial");
            SceneBuilder.Add<BuildStructureTutorialHandler>(tutorial);
            // Sets sorting order 100 on the tutorial's renderers.
            SceneBuilder.Add<RendererSortingOrderSetter>(tutorial, "sortingOrder", 100);
            // A black dim sprite at alpha 0.5, half transparent.
            SceneBuilder.Add<ColoredSprite>(Sprite(SceneBuilder.Child("Dim", tutorial), "Dim").gameObject, "color", new Color(0, 0, 0, 0.5f));
            GameObject arrow = SceneBuilder.Child("Arrow", tutorial);
            SceneBuilder.Add<SetPositionFromQueriedTransform>(arrow, "queryId", "GetBuildStructureTutorialTarget");
            // The wobble runs on the arrow sprite's object but scales the parent Arrow transform,
            // which is also the transform moved onto the target.
            SceneBuilder.Add<WobbleScale>(Sprite(arrow, "Arrow").gameObject, "transformToScale", arrow.transform, "timeReference", "SystemTime");
            // The OK button sits on the modal tutorial layer made in Build and posts the close
            // notification together with ButtonClicked.
            GameObject ok = Button("OkButton", tutorial, 0, -1, TUTORIAL_INPUT_LAYER);
            SceneBuilder.Add<PostNotificationsOnTouchReleasedInside>(ok, "notificationsToPost", new[] { "CloseBuildStructureTutorial", "ButtonClicked" });
        }

        /// <summary>A key that posts a notification while one of its layers is active.</summary>
        public static void Shortcut(GameObject go, string layer, bool frequent, KeyCode key, string notification) {
            // The shortcut gets a touch processor whose layer list ties the key to that layer.
            SceneBuilder.Add<TouchInputProcessor>(go, "inputLayerNameList", new List<string> { layer }, "referenceCameraName", UI_CAMERA);
            // One set of field pairs serves both component types, which differ only in the choice
            // the frequent flag makes.
            object[] fields = { "key", key, "notificationToPost", notification };
            if (frequent) {
                // Chosen when frequent is true, as for the Escape shortcut in Controls.
                SceneBuilder.Add<PostFrequentNotificationOnKeyDown>(go, fields);
            } else {
                SceneBuilder.Add<PostNotificationOnKeyDown>(go, fields);
            }
        }

        /// <summary>
        /// Additions to the level scene (its world camera is WorldCameraRig): space starts the waves, the level end
        /// screens' buttons post, some effects are sprite animations or stop their loop by themselves, a torch flickers
        /// at random intervals; and the unit info screen, which reads the unit data.
        /// </summary>
        public static void Level(SceneBuilder scene) {
            // The unit info screen is built first, before the shortcut and the end screen wiring.
            UnitInfoScene.Build(scene);
            // Space posts StartWavesRequested while the combat building layer is the shortcut's
            // layer.
            Shortcut(SceneBuilder.Child("StartWavesShortcut", scene.Root("LevelShortcuts")), CombatScene.BUILDING_INPUT_LAYER, false,
                KeyCode.Space, "StartWavesRequested");
            // Finds the level end roots by name; Transform.Find returns null for a missing child,
            // so the chained calls fail unless LevelComplete and its LevelCompleteRoot already
            // exist in the level scene.
            Transform complete = scene.Find("LevelComplete").transform.Find("LevelCompleteRoot");
            // The Continue button is placed at (0, -1.2) on the level complete layer and posts
            // GoToNextLevelRequested.
            Post(Button(complete.Find("Continue").gameObject, 0, -1.2f, LevelCompleteManager.LAYER_NAME), "GoToNextLevelRequested");
            Transform fail = scene.Find("LevelFail").transform.Find("LevelFailRoot");
            // Replay and ToLevelSelect sit side by side at x = -0.5 and x = 0.5, both on the level
            // fail layer.
            Post(Button(fail.Find("Replay").gameObject, -0.5f, -1.2f, LevelFailManager.LAYER_NAME), "ReplayLevelRequested");
            Post(Button(fail.Find("ToLevelSelect").gameObject, 0.5f, -1.2f, LevelFailManager.LAYER_NAME), "OpenLevelSelectTapped");

            // Reads the EffectsManager pool's non-public prefabs array by reflection and edits
            // those prefab objects in place.
            GameObject[] effects = (GameObject[])typeof(PrefabManager).GetField("prefabs", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(scene.Find("EffectsManager").GetComponent<PrefabManager>());
            foreach (GameObject effect in effects) {
                // Effects whose name contains "Sprite", plus RedSkull, lose their Effect component
                // and become SpriteHitEffects driven by the "Play" clip of a new child animator.
                if (effect.name.Contains("Sprite") || effect.name == "RedSkull") {
                    Object.DestroyImmediate(effect.GetComponent<Effect>());
                    SceneBuilder.Add<SpriteHitEffect>(effect, "animator", Animator(effect), "clipName", "Play");
                } else if (effect.name == "HealAreaVfx") {
                    // HealAreaVfx keeps its components and gains an automatic loop stop with
                    // effectDuration 0.8, a slow translation at speed 0.2 along Vector3.up and an
                    // inspector note.
                    SceneBuilder.Add<CFX_AutoStopLoopedEffect>(effect).effectDuration = 0.8f;
                    SceneBuilder.Add<CFX_Demo_Translate>(effect, "speed", 0.2f, "rotation", Vector3.zero, "axis", Vector3.up);
                    SceneBuilder.Add<CFX_InspectorHelp>(effect, "Title", "Heal area", "HelpText", "Stops its loop after effectDuration.");
                }
            }
            // The torch at (0.3, 0.6) replays its one-shot SpriteEffect at random intervals
            // between 0.5 and 2.
            GameObject torch = Place(scene.Root("Torch"), 0.3f, 0.6f, 0);
            SceneBuilder.Add<PlayEffectAtRandomInterval>(torch, "minIntervalTime", 0.5f, "maxIntervalTime", 2f,
                "effect", SceneBuilder.Add<SpriteEffect>(torch, "animator", Animator(torch), "clipName", "Play"));
        }

        /// <summary>
        /// Additions to the level's controls: hovering the building options' upgrade button shows what the upgrade
        /// brings, escape closes the options.
        /// </summary>
        public static void Controls(SceneBuilder scene) {
            // The upgrade panel is built under BuildingOptions, and the component's fields are
            // collected in one growing list of name/value pairs.
            GameObject options = scene.Find("BuildingOptions");
            GameObject panel = SceneBuilder.Child("UpgradeHoverPanel", options);
            List<object> fields = new List<object> { "buildingOptions", options.GetComponent<BuildingOptions>(),
                "buildingOptionsNotifSystem", options.GetComponent<NotificationSystemComponent>() };
            // Each label name is used twice: as the field name and as the name of the child
            // holding its text mesh, so the "lifeLabel" field gets the text mesh on a child called
            // "lifeLabel".
            foreach (string label in new[] { "unitNameLabel", "lifeLabel", "damageLabel", "rallyRangeLabel" }) {
                fields.Add(label);
                fields.Add(SceneBuilder.Add<tk2dTextMesh>(SceneBuilder.Child(label, panel)));
            }
            // The hover uses the world camera and the options layer, and needs a child named
            // UpgradeButton that carries a collider.
            GameObject hover = Tooltip(options.transform.Find("UpgradeButton").gameObject, panel, ControlsScene.OPTIONS_LAYER, WORLD_CAMERA);
            fields.Add("setActiveOnHover");
            fields.Add(hover.GetComponent<SetActiveOnHover>());
            // UpgradeHoverPanel goes on the Hover object rather than the panel, and it is added
            // last so it receives every pair collected above, including the SetActiveOnHover that
            // Tooltip just created.
            SceneBuilder.Add<UpgradeHoverPanel>(hover, fields.ToArray());
            // Escape uses the frequent key-down component.
            Shortcut(SceneBuilder.Child("CloseOptionsShortcut", options), ControlsScene.OPTIONS_LAYER, true, KeyCode.Escape, "CloseBuildingOptions");
        }

        /// <summary>A child sprite animator with one "Play" clip of six frames at 12 fps, played once.</summary>
        static tk2dSpriteAnimator Animator(GameObject parent) {
            // The animation child starts inactive.
            GameObject go = SceneBuilder.Child("Animation", parent);
            go.SetActive(false);
            tk2dSpriteAnimation library = new tk2dSpriteAnimation();
            // Six frame slots at 12 fps make a clip half a second long.
            library.clips = new[] { new tk2dSpriteAnimationClip { name = "Play", fps = 12, frames = new tk2dSpriteAnimationFrame[6],
                wrapMode = tk2dSpriteAnimationClip.WrapMode.Once } };
            // The sprite is named after the parent, so the torch gets a sprite "Torch" and each
            // effect prefab gets one named after itself.
            Sprite(go, parent.name);
            return SceneBuilder.Add<tk2dSpriteAnimator>(go, "Library", library);
        }

        /// <summary>The button posts the notification, and ButtonClicked, on a touch released inside.</summary>
        public static GameObject Post(GameObject button, string notification) {
            // Used for the level end buttons and the quit button, so each of them also posts
            // ButtonClicked.
            SceneBuilder.Add<PostNotificationsOnTouchReleasedInside>(button, "notificationsToPost", new[] { notification, "ButtonClicked" });
            return button;
        }

        /// <summary>
        /// The level's world camera under its mount, showing the map's height on a portrait screen: dragging, keys
        /// (WASD) and the mouse wheel pan the mount over the map and a margin of half its size around it, shakes offset
        /// the camera. Placed at the map's start position on LevelLoaded.
        /// </summary>
        public static Camera WorldCameraRig(SceneBuilder scene, string layer, Bounds mapBounds) {
            // Panning moves the mount while the shake is given the child camera, so the two act on
            // different transforms.
            GameObject mount = scene.Root("WorldCameraMount");
            GameObject go = SceneBuilder.Child(WORLD_CAMERA, mount);
            Camera camera = SceneBuilder.Add<Camera>(go);
            // Gives the ortho size setter an ideal aspect ratio of 1.5.
            SceneBuilder.Add<CameraOrthoSizeSetter>(go, "idealAspectRatio", 1.5f);
            SceneBuilder.Add<CameraQueryResolver>(go, "queryId", "GetWorldCamera");
            // Drag, keyboard scroll and wheel each get their own TouchInputProcessor on the same
            // layer, with the world camera as reference.
            SceneBuilder.Add<TouchInputProcessor>(go, "inputLayerNameList", new List<string> { layer }, "referenceCameraName", WORLD_CAMERA);
            SceneBuilder.Add<TouchDrag>(go, "timeReferenceName", "SystemTime");
            BoxCollider limits = SceneBuilder.Add<BoxCollider>(scene.Root("WorldCameraBounds"));
            limits.center = mapBounds.center;
            // Doubling the size keeps the center, so the box reaches half the map's size past each
            // edge: a 10 by 8 map centered at the origin gives limits from -10 to 10 and from -8
            // to 8.
            limits.size = mapBounds.size * 2;
            CameraPanning panning = SceneBuilder.Add<CameraPanning>(go, "panTarget", mount.transform, "panningBoundsCollider", limits);
            SceneBuilder.Add<WorldCamera>(go, "cameraPanning", panning);
            // A crawler reaching the goal shakes for 0.3 with range 0.2 whether visible or not;
            // RequestShockEffect shakes for 0.2 with range 0.1 and shakeOnlyIfVisible set; both
            // use velocity 20.
            SceneBuilder.Add<WorldCameraShake>(go, "referenceCamera", camera, "shakeParameters", new List<ShakeParams> {
                Shake("CrawlerReachedGoal", 0.3f, 0.2f, 20, false), Shake("RequestShockEffect", 0.2f, 0.1f, 20, true) });

            GameObject keys = SceneBuilder.Child("KeyboardScroll", mount);
            SceneBuilder.Add<TouchInputProcessor>(keys, "inputLayerNameList", new List<string> { layer }, "referenceCameraName", WORLD_CAMERA);
            // Keyboard scrolling and wheel panning drive the same CameraPanning as dragging, so
            // all three share its target and bounds.
            SceneBuilder.Add<KeyboardMapScroller>(keys, "cameraPanning", panning, "timeReferenceName", "SystemTime");
            GameObject wheel = SceneBuilder.Child("MouseWheelPan", mount);
            SceneBuilder.Add<TouchInputProcessor>(wheel, "inputLayerNameList", new List<string> { layer }, "referenceCameraName", WORLD_CAMERA);
            SceneBuilder.Add<PanCameraByMouseWheel>(wheel, "cameraPanning", panning, "timeReferenceName", "SystemTime");
            return camera;
        }

        /// <summary>
        /// Fills the shake parameters by field name, one notification id per shake.
        /// </summary>
        static ShakeParams Shake(string id, float duration, float range, float velocity, bool onlyIfVisible) {
            ShakeParams shake = new ShakeParams();
            EngineHost.SetField(shake, "notificationId", id);
            EngineHost.SetField(shake, "duration", duration);
            EngineHost.SetField(shake, "range", range);
            EngineHost.SetField(shake, "velocity", velocity);
            EngineHost.SetField(shake, "shakeOnlyIfVisible", onlyIfVisible);
            return shake;
        }

        /// <summary>
        /// A scene button seen by the UI camera: a touch processor on the layer, a box collider (0.3 units) at the
        /// position, and a bounded touch (or tap) processor on it.
        /// </summary>
        public static GameObject Button(string name, GameObject parent, float x, float y, string layer, bool touch = true) {
            // Creates a new child and hands it to the overload that sets up an existing object,
            // which Level uses for buttons already in the scene.
            return Button(SceneBuilder.Child(name, parent), x, y, layer, touch);
        }

        public static GameObject Button(GameObject go, float x, float y, string layer, bool touch = true) {
            // Place sets the world position, not the local one, so a button inside a moved parent
            // lands at the given absolute coordinates.
            Place(go, x, y, 0);
            SceneBuilder.Add<TouchInputProcessor>(go, "inputLayerNameList", new List<string> { layer }, "referenceCameraName", UI_CAMERA);
            BoxCollider box = SceneBuilder.Add<BoxCollider>(go);
            // The collider is 0.3 by 0.3 units in the plane and 1 deep.
            box.size = new Vector3(0.3f, 0.3f, 1);
            // touch = false selects the tap processor instead; in this file only the sound button
            // asks for it.
            if (touch) {
                SceneBuilder.Add<BoundedTouchProcessor>(go, "touchBounds", new Collider[] { box });
            } else {
                SceneBuilder.Add<BoundedTapProcessor>(go, "touchBounds", new Collider[] { box });
            }
            return go;
        }

        public static tk2dSprite Sprite(GameObject go, string spriteName) {
            // Reuses a sprite already on the object, so a second call only changes which sprite it
            // shows.
            tk2dSprite sprite = go.GetComponent<tk2dSprite>() ?? SceneBuilder.Add<tk2dSprite>(go);
            sprite.SetSprite(spriteName);
            return sprite;
        }

        public static GameObject Place(GameObject go, float x, float y, float z) {
            go.transform.position = new Vector3(x, y, z);
            return go;
        }

        /// <summary>The screen pixel of an object's position as the named camera sees it.</summary>
        public static Vector3 ScreenPoint(string cameraName, GameObject go) {
            // Looks the camera up by object name; GameObject.Find sees only active objects, so an
            // inactive or missing camera object makes this fail.
            return GameObject.Find(cameraName).GetComponent<Camera>().WorldToScreenPoint(go.transform.position);
        }
    }
}
