/*
 * Tests the screens layer in two fixtures. ScreensTests boots the title and screens scenes and
 * covers music and sound, scene buttons, key shortcuts, tooltips, the tutorial overlay,
 * build-dependent objects and small visual helpers. ScreensLevelTests builds the full level-side
 * stack and, in its constructor, fades out, loads the level and closes its tutorial, so each test
 * starts in play. The shared helpers are internal static and brought in with using static, so the
 * second fixture calls Tap, Playing and PostWith unqualified. Input is simulated through console
 * commands (tap, drag, key, wheel, screen) and EngineHost.SetMouse, with time advanced by Run.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Notification;
using Example;
using Game;
using Game.Input;
using UnityEngine;
using Xunit;
using static Tests.ScreensTests;

namespace Tests {
    /// <summary>The boot scene with the screens: music and sound, scene buttons, shortcuts, tooltips, the tutorial overlay.</summary>
    public class ScreensTests : World {
        public ScreensTests() {
            SceneBuilder scene = new SceneBuilder();
            TitleScene.Build(scene);
            ScreensScene.Build(scene);
            scene.Load();
        }

        internal static void Tap(GameObject go) {
            // Converts the object's position to a UI-camera screen point; Invariant formatting
            // keeps a period as the decimal separator whatever the culture.
            Vector3 p = ScreensScene.ScreenPoint(ScreensScene.UI_CAMERA, go);
            Program.Run(System.FormattableString.Invariant($"tap {p.x} {p.y}"));
        }

        internal static PlaylistController Playing() {
            // SingleOrDefault returns null when no controller has a clip and throws if more than
            // one has, so the tests also check that only one plays.
            return GameObject.Find("Audio").GetComponentsInChildren<PlaylistController>().SingleOrDefault(c => c.CurrentClip != null);
        }

        [Fact]
        public void V7MusicStartsNonBattleAndTurnsOffAndOnWithAFade() {
            Run(0.1f);
            Assert.Equal("NonBattlePlaylistController", Playing().name);
            Post("TurnOffBgm");
            Run(0.25f);
            // A quarter second into the fade the volume is between its ends; by 0.55 s it has
            // reached 0.
            Assert.InRange(MasterAudio.PlaylistMasterVolume, 0.1f, 0.9f);
            Run(0.3f);
            Assert.Equal(0, MasterAudio.PlaylistMasterVolume);
            Post("TurnOnBgm");
            Run(0.6f);
            Assert.Equal(1, MasterAudio.PlaylistMasterVolume);
        }

        [Fact]
        public void V8MappedNotificationsPlayThroughPooledPlayersUntilSfxIsTurnedOff() {
            GameObject pool = GameObject.Find("SfxPlayerPool");
            List<string> played = new List<string>();
            // Compares the pool's AudioSources before and after each post, so only players started
            // by that post are recorded.
            System.Action<string> post = id => {
                AudioSource[] before = pool.GetComponentsInChildren<AudioSource>();
                Post(id);
                played.AddRange(pool.GetComponentsInChildren<AudioSource>().Except(before).Select(s => s.clip.name));
            };
            for (int i = 0; i < 4; ++i) {
                post("DefenderMeleeAttacked");
            }
            Assert.Equal(4, played.Count);
            Assert.All(played, clip => Assert.StartsWith("SwordHit", clip));
            // Consecutive attacks never repeat the same clip.
            for (int i = 1; i < played.Count; ++i) {
                Assert.NotEqual(played[i - 1], played[i]);
            }
            Run(1);
            // GetComponentsInChildren skips inactive objects by default, so an empty result means
            // every player has finished and gone inactive.
            Assert.Empty(pool.GetComponentsInChildren<SfxPlayer>());
            PostWith("CrawlerDied", "UnitId", "Critter");
            Assert.Equal("CritterSound", pool.GetComponentsInChildren<AudioSource>().Single().clip.name);
            Run(1);
            Post("TurnOffSfx");
            // With sfx turned off, a mapped notification starts no player.
            Post("ButtonClicked");
            Assert.Empty(pool.GetComponentsInChildren<SfxPlayer>());
        }

        [Fact]
        public void V12CameraRefitsWhenFullscreenChanges() {
            Camera camera = GameObject.Find(ScreensScene.UI_CAMERA).GetComponent<Camera>();
            Run(0.1f);
            Assert.Equal(2, camera.orthographicSize);
            Assert.Equal(1, camera.rect.width);
            Program.Run("screen 640 480 fullscreen");
            // Read before the windowed command, which refits the camera again.
            float fitted = camera.orthographicSize;
            Program.Run("screen 320 480");
            Assert.Contains("ResolutionChanged", posted);
            Assert.Equal(1, fitted);
        }

        [Fact]
        public void V13KeyPostsItsNotificationOnlyWhileItsLayerIsActive() {
            Run(0.1f);
            // Right after boot the title's layer does not take the key yet; after 1.5 s it does,
            // as the last check shows.
            Program.Run("key Return");
            Assert.DoesNotContain("RequestPlayGame", posted);
            Run(1.5f);
            // A key with no notification of its own posts only its list.
            GameObject listOnly = new GameObject("ListOnlyShortcut");
            // Kept inactive while its fields are set, so the components start with them.
            listOnly.SetActive(false);
            SceneBuilder.Add<TouchInputProcessor>(listOnly, "inputLayerNameList", new List<string> { TitleScene.TITLE_INPUT_LAYER },
                "referenceCameraName", ScreensScene.UI_CAMERA);
            // An empty notificationToPost means only the list is posted for M.
            SceneBuilder.Add<PostNotificationOnKeyDown>(listOnly, "key", KeyCode.M, "notificationToPost", "", "notifications", new[] { "ButtonClicked" });
            listOnly.SetActive(true);
            // Cleared so the next check can require exactly one id.
            posted.Clear();
            Program.Run("key M");
            Assert.Equal(new[] { "ButtonClicked" }, posted);
            Program.Run("key Return");
            Assert.Contains("RequestPlayGame", posted);
        }

        [Fact]
        public void V14SceneButtonsPostOnReleaseInsideAndShowTheirPress() {
            GameObject music = GameObject.Find("MusicButton"), sound = GameObject.Find("SoundButton");
            Run(1.5f);
            // A tap that hits no button posts none of the sound toggles.
            Program.Run("tap 10 10");
            Assert.Empty(posted.Intersect(new[] { "TurnOffBgm", "TurnOnBgm", "TurnOffSfx", "TurnOnSfx" }));
            Press(music, true);
            Assert.Equal("MusicOnPressed", music.GetComponent<tk2dSprite>().CurrentSprite.name);
            Run(0.5f);
            // Holding the press grows the button past its rest scale.
            Assert.True(music.transform.localScale.x > 1.05f);
            Press(music, false);
            // On release the button posts its toggle, then ButtonClicked, and hides itself in
            // favour of its off-state button.
            Assert.Equal(new[] { "TurnOffBgm", "ButtonClicked" }, posted.Skip(posted.Count - 2));
            Assert.False(music.activeSelf);

            GameObject musicOff = GameObject.Find("MusicOffButton");
            Press(musicOff, true);
            Assert.Equal("MusicOffPressed", musicOff.GetComponent<tk2dSprite>().CurrentSprite.name);
            Press(musicOff, false);
            // The off button returns to its normal sprite after release.
            Assert.Equal("MusicOff", musicOff.GetComponent<tk2dSprite>().CurrentSprite.name);
            Assert.Equal("TurnOnBgm", posted.Last());
            Assert.True(music.activeSelf);

            Tap(sound);
            Assert.Equal("TurnOffSfx", posted.Last());
            GameObject soundOff = GameObject.Find("SoundOffButton");
            Press(soundOff, true);
            // The sound-off button shows its press through a Glow child and a gray tint rather
            // than a sprite swap.
            Assert.True(soundOff.transform.Find("Glow").gameObject.activeSelf);
            Assert.Equal(Color.gray, soundOff.GetComponent<tk2dSprite>().color);
            Press(soundOff, false);
            Assert.False(soundOff.transform.Find("Glow").gameObject.activeSelf);
            Assert.Equal("TurnOnSfx", posted.Last());
        }

        static void Press(GameObject go, bool pressed) {
            Vector3 p = ScreensScene.ScreenPoint(ScreensScene.UI_CAMERA, go);
            // Only moves the mouse and sets its button state; the frame that follows lets the
            // input be processed.
            EngineHost.SetMouse(p.x, p.y, pressed);
            Run(Program.FRAME_TIME);
        }

        [Fact]
        public void V15TooltipShowsOnHoverAndHidesOnLeaveOrWhenALayerAboveTakesFocus() {
            GameObject tooltip = GameObject.Find("SoundButtons").transform.Find("MusicButtonTooltip").gameObject;
            Run(1.5f);
            Assert.False(tooltip.activeSelf);
            Vector3 p = ScreensScene.ScreenPoint(ScreensScene.UI_CAMERA, GameObject.Find("MusicButton"));
            EngineHost.SetMouse(p.x, p.y, false);
            Run(0.1f);
            Assert.True(tooltip.activeSelf);
            // Moving away hides the tooltip again.
            EngineHost.SetMouse(10, 10, false);
            Run(0.1f);
            Assert.False(tooltip.activeSelf);
            EngineHost.SetMouse(p.x, p.y, false);
            Run(0.1f);
            // Hovering again and then opening the tutorial hides the tooltip even though the mouse
            // stays over the button.
            Post("OpenBuildStructureTutorial");
            Run(0.1f);
            Assert.False(tooltip.activeSelf);
        }

        [Fact]
        public void V16ModalTutorialLayerTakesTouchesFromTheLayersBelow() {
            Run(1.5f);
            Post("OpenBuildStructureTutorial");
            // The tutorial pauses the game and pushes its own layer to the top.
            Assert.Contains("PauseGame", posted);
            Assert.Equal(ScreensScene.TUTORIAL_INPUT_LAYER, InputLayerSystem.GetInstance().TopLayer());
            // The arrow is lined up in x with the tutorial's target.
            Assert.Equal(GameObject.Find("BuildStructureTutorialTarget").transform.position.x, GameObject.Find("Arrow").transform.position.x);
            Tap(GameObject.Find("MusicButton"));
            // The music tap is blocked while the tutorial is open; after OkButton the same tap
            // goes through.
            Assert.DoesNotContain("TurnOffBgm", posted);
            Tap(GameObject.Find("OkButton"));
            Assert.Contains("ResumeGame", posted);
            Assert.Equal(TitleScene.TITLE_INPUT_LAYER, InputLayerSystem.GetInstance().TopLayer());
            Tap(GameObject.Find("MusicButton"));
            Assert.Contains("TurnOffBgm", posted);
        }

        [Fact]
        public void V17BuildNumberShownAndPlatformObjectsStripped() {
            Assert.Equal("Build1", GameObject.Find("BuildNumber").GetComponent<tk2dTextMesh>().text);
            Assert.NotNull(GameObject.Find("PlatformObjects/TesterPanel"));
            Run(0.1f);
            // TesterPanel exists at load but is removed within the first 0.1 s, while the other
            // platform objects stay or are absent as asserted.
            Assert.Null(GameObject.Find("PlatformObjects/TesterPanel"));
            Assert.NotNull(GameObject.Find("PlatformObjects/QuitButton"));
            Assert.Null(GameObject.Find("PlatformObjects/WindowsOptions"));
            Assert.NotNull(GameObject.Find("PlatformObjects/CreditsButton"));
        }

        [Fact]
        public void V18VisualHelpersWobbleTintSortFadeBlinkAndKill() {
            Run(1.5f);
            Post("OpenBuildStructureTutorial");
            Run(0.25f);
            Transform arrow = GameObject.Find("Arrow").transform;
            // The tutorial arrow wobbles above its rest scale.
            Assert.True(arrow.localScale.x > 1.02f);
            tk2dSprite dim = GameObject.Find("Dim").GetComponent<tk2dSprite>();
            Assert.Equal(new Color(0, 0, 0, 0.5f), dim.color);
            // The dim is half-transparent black drawn at sorting order 100.
            Assert.Equal(100, dim.sortingOrder);

            GameObject fading = EngineHost.Prefab("Fading");
            // The fade lasts 0.5 s.
            SceneBuilder.Add<FadeThenKill>(fading, "sprite", fading.AddComponent<tk2dSprite>(), "fadeDuration", 0.5f);
            GameObject timed = EngineHost.Prefab("Timed");
            SceneBuilder.Add<BlinkingSprite>(timed, "sprite", timed.AddComponent<tk2dSprite>());
            // The timed object is killed after 0.5 s measured on the time reference named
            // SystemTime.
            SceneBuilder.Add<TimedKill>(timed, "duration", 0.5f, "timeReferenceName", "SystemTime");
            GameObject pool = new GameObject("Pool");
            PrefabManager prefabs = SceneBuilder.Add<PrefabManager>(pool, "prefabs", new[] { fading, timed });
            GameObject fade = prefabs.Request("Fading");
            // Clones from the pool are started explicitly: Init for the fade, Reset and StartBlink
            // for the timed one.
            fade.GetComponent<FadeThenKill>().Init();
            GameObject blink = prefabs.Request("Timed");
            blink.GetComponent<TimedKill>().Reset();
            blink.GetComponent<BlinkingSprite>().Init();
            blink.GetComponent<BlinkingSprite>().StartBlink();
            Run(0.15f);
            // At 0.15 s the blinking sprite is partly faded.
            Assert.InRange(blink.GetComponent<tk2dSprite>().color.a, 0.1f, 0.49f);
            Run(0.1f);
            Assert.Equal(2, pool.GetComponentsInChildren<SwarmItem>().Length);
            // At 0.25 of a 0.5 s fade both items are still alive and the fade's alpha is in the
            // middle.
            Assert.InRange(fade.GetComponent<tk2dSprite>().color.a, 0.2f, 0.8f);
            Run(0.5f);
            // By 0.75 s both clones are gone from the pool's children.
            Assert.Empty(pool.GetComponentsInChildren<SwarmItem>());
        }

        internal static void PostWith(string id, string key, object value, bool frequent = false) {
            // Frequent notifications go through FrequentNotifications, the rest through
            // NotificationSystem; the same flag picks both the start and the post.
            NotificationInstance notification = frequent ? FrequentNotifications.Start(id) : NotificationSystem.GetInstance().Start(id);
            notification.AddParameter(key, value);
            if (frequent) {
                FrequentNotifications.Post(notification);
            } else {
                NotificationSystem.GetInstance().Post(notification);
            }
        }
    }

    /// <summary>The level scene with its controls and the screens' additions, level 1 loaded and its tutorial closed.</summary>
    public class ScreensLevelTests : World {
        /// <summary>
        /// Builds the level stack with the screens' level and controls additions.
        /// </summary>
        public ScreensLevelTests() {
            SceneBuilder scene = new SceneBuilder();
            TitleScene.Build(scene);
            CombatScene.Level(scene);
            ScreensScene.Build(scene);
            ScreensScene.Level(scene);
            ShopScene.Build(scene);
            LevelScene.Build(scene);
            ControlsScene.Build(scene);
            ScreensScene.Controls(scene);
            scene.Load();
            Run(0.1f);
            // Fades out, waits 0.6 s, loads the level, then closes the build tutorial so that the
            // level's own layers take input.
            Post("FadeOutToGamePlayStarted");
            Run(0.6f);
            Post("RequestLoadLevel");
            Run(0.1f);
            Post("CloseBuildStructureTutorial");
        }

        [Fact]
        public void V6LevelCompleteShowsStarsCountsShardsFiresAndContinues() {
            PostWith("LevelCompleted", "LevelName", "Level1");
            Run(1.1f);
            Transform root = GameObject.Find("LevelCompleteRoot").transform;
            // At 1.1 s the firework plays and the third star shows.
            Assert.True(root.Find("Firework").GetComponent<ParticleSystem>().isPlaying);
            Assert.True(root.Find("Star3Sprite").gameObject.activeSelf);
            Run(0.4f);
            tk2dTextMesh shards = root.Find("ShardsText").GetComponent<tk2dTextMesh>();
            Assert.StartsWith("+", shards.text);
            // At 1.5 s the shards text is still counting up toward +75 and Continue is hidden
            // until it finishes.
            Assert.NotEqual("+75", shards.text);
            Assert.False(root.Find("Continue").gameObject.activeSelf);
            Run(1);
            Assert.Equal("+75", shards.text);
            // The screen is modal: the level's pause button under it takes no tap.
            Tap(GameObject.Find("PauseButton"));
            Assert.DoesNotContain("PauseTapped", posted);
            Tap(root.Find("Continue").gameObject);
            // Continue posts both the request and the move to the next level.
            Assert.Contains("GoToNextLevelRequested", posted);
            Assert.Contains("MoveToNextLevel", posted);
        }

        [Fact]
        public void V6LevelFailedFadesInItsButtonsAndReplayRestarts() {
            PostWith("LevelFailed", "LevelName", "Level1");
            // Two seconds let the fail screen's buttons fade in before they are tapped.
            Run(2);
            Transform root = GameObject.Find("LevelFailRoot").transform;
            Tap(GameObject.Find("PauseButton"));
            Assert.DoesNotContain("PauseTapped", posted);
            Tap(root.Find("Replay").gameObject);
            Assert.Contains("ReplayLevelRequested", posted);
            Assert.Contains("RestartLevel", posted);
        }

        [Fact]
        public void V7MusicFollowsTheLevelBattleBossFailedAndCompleted() {
            Assert.Equal("BattlePlaylistController", Playing().name);
            PostWith("LevelFailed", "LevelName", "Level1");
            // The failed music replaces the battle music at once and is gone 3 s later.
            Assert.Equal("LevelFailedPlaylistController", Playing().name);
            Run(3);
            Assert.Null(Playing());
            Post("RequestOpenLevelSelect");
            Run(1);
            Assert.Equal("NonBattlePlaylistController", Playing().name);
            Post("FadeOutToGamePlayStarted");
            Run(0.6f);
            // Level 5 through the console command switches the music to BossController.
            Program.Run("post SetCurrentLevel LevelNumber=5");
            Post("RequestLoadLevel");
            Assert.Equal("BossController", Playing().name);
            PostWith("LevelCompleted", "LevelName", "Level1");
            Assert.Equal("LevelCompletedPlaylistController", Playing().name);
            // FinalLevelCompleted leads back to the non-battle music.
            Post("FinalLevelCompleted");
            Run(0.6f);
            Assert.Equal("NonBattlePlaylistController", Playing().name);
        }

        [Fact]
        public void V9EffectsPlayPerNotificationAsSpritesOrStoppingLoops() {
            GameObject effects = GameObject.Find("EffectsManager");
            // Posted as frequent, with z = −1.
            PostWith("DestroyerDied", "Position", new Vector3(0.2f, 0.2f, -1), true);
            SpriteHitEffect hit = effects.GetComponentsInChildren<SpriteHitEffect>().Single();
            Assert.InRange((hit.transform.position - new Vector3(0.2f, 0.2f, 0)).x, -0.11f, 0.11f);
            // The effect keeps the posted x within 0.11 but is placed at END_UNIT_Z − 0.05,
            // whatever the posted z.
            Assert.Equal(ZLayers.END_UNIT_Z - 0.05f, hit.transform.position.z, 0.0001f);
            Assert.True(hit.transform.Find("Animation").gameObject.activeSelf);
            PostWith("RequestHealAreaEffect", "Position", Vector3.zero, true);
            GameObject heal = effects.GetComponentsInChildren<CFX_AutoStopLoopedEffect>().Single().gameObject;
            // Started by hand so the auto-stop and the translate can be watched.
            heal.GetComponent<ParticleSystem>().Play();
            Run(0.6f);
            Assert.False(hit.transform.Find("Animation").gameObject.activeSelf);
            // The heal effect has moved up.
            Assert.True(heal.transform.position.y > 0);
            Run(0.3f);
            Assert.False(heal.GetComponent<ParticleSystem>().isPlaying);
            // By 0.9 s the looping effect has stopped and its translate is disabled.
            Assert.False(heal.GetComponent<CFX_Demo_Translate>().enabled);
            Run(0.2f);
            // By 1.1 s every effect has left the manager's active children.
            Assert.Empty(effects.GetComponentsInChildren<Effect>());
        }

        [Fact]
        public void V10CameraShakesOnConfiguredNotificationsWhenTheirPositionIsOnScreen() {
            Transform camera = GameObject.Find(ScreensScene.WORLD_CAMERA).transform;
            Vector3 mount = camera.parent.position;
            // A shock at x = 50 is off screen, so the camera does not shake.
            PostWith("RequestShockEffect", "Position", new Vector3(50, 0, 0), true);
            Run(0.1f);
            Assert.Equal(Vector3.zero, camera.localPosition);
            PostWith("RequestShockEffect", "Position", camera.position, true);
            Run(0.1f);
            Assert.NotEqual(Vector3.zero, camera.localPosition);
            // An on-screen shock offsets the camera locally by less than 0.1 in x.
            Assert.InRange(camera.localPosition.x, -0.1f, 0.1f);
            Program.Run("key D");
            // The key and the wheel act on the mount while the camera shakes inside it.
            Program.Run("wheel 1");
            Run(1);
            Assert.Equal(Vector3.zero, camera.localPosition);
            // Keys and the wheel pan the mount during the shake as they would at rest.
            Assert.Equal(mount.x + 4 * Program.FRAME_TIME, camera.parent.position.x, 3);
            Assert.Equal(mount.y + 0.569f, camera.parent.position.y, 3);
        }

        [Fact]
        public void V11CameraStartsAtTheMapsStartAndPansByDragKeysAndWheelWithinBounds() {
            Transform mount = GameObject.Find("WorldCameraMount").transform;
            Vector3 start = GameObject.Find("CameraStartPosition").transform.position;
            // The mount starts at the map's CameraStartPosition.
            Assert.Equal(start.x, mount.position.x, 3);
            Program.Run("drag 160 240 130 240");
            float x = mount.position.x;
            // A 30-pixel drag to the left moves the mount right by 30 / 240 = 0.125.
            Assert.Equal(start.x + 30 / 240f, x, 3);
            Program.Run("key A");
            Assert.True(mount.position.x < x);
            Program.Run("wheel 10");
            Run(3);
            float top = mount.position.y;
            Program.Run("wheel 10");
            Run(3);
            // The first wheel burst already reaches y = 1, and a second one leaves it there, so
            // the top bound is 1.
            Assert.Equal(1, top, 3);
            Assert.Equal(1, mount.position.y, 3);
            // A drag past a corner leaves the camera at its margins, and a drag back moves it at once.
            Program.Run("drag 300 10 10 470");
            Run(1);
            Vector3 corner = mount.position;
            // The corner drag moves the mount right of x and below the top, and stops it there.
            Assert.True(corner.x > x && corner.y < top);
            Program.Run("drag 10 470 40 440");
            // The drag back moves it at once by 0.125 on each axis, with no slack to make up from
            // the overshoot.
            Assert.Equal(corner.x - 30 / 240f, mount.position.x, 3);
            Assert.Equal(corner.y + 30 / 240f, mount.position.y, 3);
        }

        static string Text(string path) {
            return GameObject.Find(path).GetComponent<tk2dTextMesh>().text;
        }

        [Fact]
        public void V3UnitInfoBrowsesUnlockedDefendersAndDiscoveredInvaders() {
            GameObject view = GameObject.Find("UnitInfo").transform.Find("View").gameObject;
            Assert.False(view.activeSelf);
            Post("OpenUnitInfo");
            // Opening unit info pushes its layer and shows the first defender, SilverKnight I.
            Assert.Equal(UnitInfoScene.INPUT_LAYER, InputLayerSystem.GetInstance().TopLayer());
            Assert.Equal("SilverKnight I", Text("UnitInfo/View/Details/unitName"));
            Tap(GameObject.Find("DarkKnight2"));
            Assert.Equal("DarkKnight II", Text("UnitInfo/View/Details/unitName"));
            // The highlight moves to the tapped defender.
            Assert.Equal(GameObject.Find("DarkKnight2").transform.position.x, GameObject.Find("DefenderHighlight").transform.position.x);
            Tap(GameObject.Find("BloodKnight1"));
            // A locked building's defender cannot be picked until the console command unlocks it.
            Assert.Equal("DarkKnight II", Text("UnitInfo/View/Details/unitName"));
            Program.Run("post UnlockBuilding BuildingId=BloodKnightBuilding ShowPrompt=false");
            Tap(GameObject.Find("BloodKnight1"));
            Assert.Equal("BloodKnight I", Text("UnitInfo/View/Details/unitName"));

            Tap(GameObject.Find("InvadersTab"));
            // Find returns null for the inactive Details panel on the invaders tab.
            Assert.Null(GameObject.Find("UnitInfo/View/Details"));
            Assert.NotNull(GameObject.Find("InvadersTab/On"));
            Assert.Null(GameObject.Find("DefendersTab/On"));
            // An invader becomes selectable once it is discovered.
            PostWith("NewCrawlerDiscovered", "UnitId", "Runner");
            Tap(GameObject.Find("Runner1"));
            Assert.Equal("Runner", Text("UnitInfo/View/Details/unitName"));
            // An invader with no rally range shows "-".
            Assert.Equal("-", Text("UnitInfo/View/Details/rallyRangeLabel"));

            Game.ShowUnitDetails task = new Game.ShowUnitDetails { unitDetailGoName = "SilverKnight3" };
            Tap(GameObject.Find("DefendersTab"));
            // The behaviour task is run by hand: OnAwake finds the named object and OnUpdate shows
            // it.
            task.OnAwake();
            task.OnUpdate();
            Assert.Equal("SilverKnight III", Text("UnitInfo/View/Details/unitName"));
            Tap(GameObject.Find("CloseButton"));
            Run(0.1f);
            // Closing hides the view and pops its layer.
            Assert.False(view.activeSelf);
            Assert.NotEqual(UnitInfoScene.INPUT_LAYER, InputLayerSystem.GetInstance().TopLayer());
        }

        [Fact]
        public void V4StatsTooltipShowsTheDefendersStatsWithBoughtUpgrades() {
            // Lifegift is given for SilverKnight, and the stats tooltip shows the upgraded life in
            // green.
            PostWith("Lifegift", "UnitId", "SilverKnight");
            Post("OpenUnitInfo");
            Vector3 p = ScreensScene.ScreenPoint(ScreensScene.UI_CAMERA, GameObject.Find("DefendersContent/SilverKnight"));
            EngineHost.SetMouse(p.x, p.y, false);
            Run(0.2f);
            Assert.Equal("187", Text("SilverKnightStats/lifeLabel"));
            Assert.Equal(Color.green, GameObject.Find("SilverKnightStats/lifeLabel").GetComponent<tk2dTextMesh>().color);
            Assert.Equal("6", Text("SilverKnightStats/damageLabel"));
            Assert.Equal("3", Text("SilverKnightStats/buildingRangeLabel"));
            Assert.False(GameObject.Find("SilverKnightStats").transform.Find("Attribute").gameObject.activeSelf);
            EngineHost.SetMouse(10, 10, false);
            Run(0.1f);
            // Moving away removes the stats object entirely.
            Assert.Null(GameObject.Find("SilverKnightStats"));
        }

        [Fact]
        public void V5NewWarriorPopupShowsItsDetailsModallyAndClosesOnATouchOutside() {
            NotificationInstance open = NotificationSystem.GetInstance().Start("OpenNewWarrior");
            open.AddParameter("UnitId", "FireMage");
            // The popup's title text is taken from this parameter.
            open.AddParameter("WarriorPromptTile", "New Warrior Unlocked!");
            NotificationSystem.GetInstance().Post(open);
            Assert.Equal(UnitInfoScene.POPUP_INPUT_LAYER, InputLayerSystem.GetInstance().TopLayer());
            Assert.Equal("New Warrior Unlocked!", Text("UnitDetailsPopup/View/Title"));
            Assert.Equal("FireMage I", Text("UnitDetailsPopup/View/Details/unitName"));
            Assert.Equal("100", Text("UnitDetailsPopup/View/Details/lifeLabel"));
            Tap(GameObject.Find("UnitDetailsPopup/View/Panel"));
            // A tap on the panel itself does not close the popup; a tap outside it does.
            Assert.DoesNotContain("CloseNewWarrior", posted);
            Program.Run("tap 5 5");
            Assert.Contains("CloseNewWarrior", posted);
            Assert.Null(GameObject.Find("UnitDetailsPopup/View"));
            // Closing leaves the building layer on top.
            Assert.Equal(CombatScene.BUILDING_INPUT_LAYER, InputLayerSystem.GetInstance().TopLayer());
        }

        [Fact]
        public void V15UpgradeIconsShowTheirNameAndDescriptionOnHover() {
            Post("OpenUnitInfo");
            Vector3 p = ScreensScene.ScreenPoint(ScreensScene.UI_CAMERA, GameObject.Find("EmpowerIcon"));
            EngineHost.SetMouse(p.x, p.y, false);
            Run(0.1f);
            Assert.Equal("Empower", Text("Upgrades/UpgradeHoverInfo/Name"));
            Assert.Equal("Empower makes new defenders stronger.", Text("Upgrades/UpgradeHoverInfo/Description"));
        }

        [Fact]
        public void V15UpgradeButtonHoverShowsWhatTheUpgradeBringsAndEscapeClosesTheOptions() {
            // The slot's point is taken through the world camera, counting inactive slots, at
            // index 1.
            Vector3 slot = ScreensScene.ScreenPoint(ScreensScene.WORLD_CAMERA, GameObject.Find("MapObjects").GetComponentsInChildren<EmptySlot>(true)[1].gameObject);
            Program.Run(System.FormattableString.Invariant($"tap {slot.x} {slot.y}"));
            // Tapping the slot, then the selector builds a SilverKnightBuilding; tapping the slot
            // again opens its options.
            Tap(GameObject.Find("SilverKnightBuildingSelector"));
            Program.Run(System.FormattableString.Invariant($"tap {slot.x} {slot.y}"));
            Assert.Contains("BuildingOptionsOpened", posted);
            Vector3 p = ScreensScene.ScreenPoint(ScreensScene.WORLD_CAMERA, GameObject.Find("UpgradeButton"));
            EngineHost.SetMouse(p.x, p.y, false);
            Run(0.1f);
            Assert.Equal("SilverKnight II", Text("UpgradeHoverPanel/unitNameLabel"));
            // The hover panel shows the next level's name and life as "150 to 200".
            Assert.Equal("150 to 200", Text("UpgradeHoverPanel/lifeLabel"));
            Program.Run("key Escape");
            Assert.Equal(CombatScene.BUILDING_INPUT_LAYER, InputLayerSystem.GetInstance().TopLayer());
            // Escape closes the options, leaves the building layer on top and removes the panel.
            Assert.Null(GameObject.Find("UpgradeHoverPanel"));
        }

        [Fact]
        public void V18TorchFlickersAtRandomIntervalsWithItsSpriteEffect() {
            GameObject animation = GameObject.Find("Torch").transform.Find("Animation").gameObject;
            int flickers = 0;
            // Counts frames where the animation turns from inactive to active over 150 frames; the
            // number of flickers must fall between 2 and 10.
            for (int i = 0; i < 150; ++i) {
                bool before = animation.activeSelf;
                Run(Program.FRAME_TIME);
                flickers += !before && animation.activeSelf ? 1 : 0;
            }
            Assert.InRange(flickers, 2, 10);
        }
    }
}
