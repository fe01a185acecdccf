/*
 * Drives the level screen end to end as a player would. The constructor builds every scene, runs
 * past the title, loads level 1, closes its build tutorial, and then clears posted, so each fact
 * sees only the notifications its own actions cause. Taps are sent through Program.Run as "tap x
 * y" commands at the screen point of a scene object under the world or UI camera, and keys go the
 * same way. Facts then check the order of posted notification names, the gold in
 * WorldResourceBank, the top input layer, Time.timeScale and which objects are active. The helpers
 * find slots, defenders and the built building through the scene tree, so what they return depends
 * on its order and on which objects are active.
 */
using System.Linq;
using Common.Notification;
using Example;
using Game;
using Game.Input;
using UnityEngine;
using Xunit;

namespace Tests {
    /// <summary>The level scene with its controls, level 1 loaded and its tutorial closed; the player taps the screen.</summary>
    public class BuildingsTests : World {
        /// <summary>The scenes of a level with its controls, as the start builds them.</summary>
        internal static void BuildScene() {
            SceneBuilder scene = new SceneBuilder();
            TitleScene.Build(scene);
            CombatScene.Level(scene);
            ScreensScene.Build(scene);
            ShopScene.Build(scene);
            LevelScene.Build(scene);
            ControlsScene.Build(scene);
            scene.Load();
        }

        public BuildingsTests() {
            BuildScene();
            // The title's fade-in ends first.
            Run(1.5f);
            // The level number is set through a posted notification before the load is requested,
            // so that RequestLoadLevel loads level 1.
            Program.Run("post SetCurrentLevel LevelNumber=1");
            Post("RequestLoadLevel");
            // A short run follows the load request, before the tutorial is closed. Several facts
            // repeat this same post, run and close to reload the level.
            Run(0.1f);
            Post("CloseBuildStructureTutorial");
            // Everything posted during setup is dropped, so the facts' exact sequence checks start
            // from an empty list.
            posted.Clear();
        }

        static T Find<T>(string name) where T : Component {
            // GameObject.Find returns only active objects, so this throws a NullReferenceException
            // when the named object is inactive or missing.
            return GameObject.Find(name).GetComponent<T>();
        }

        internal static void Tap(string camera, GameObject go, float dx = 0, float dy = 0) {
            // ScreenPoint gives the object's screen point under the named camera, and dx and dy
            // shift it before the tap. Facts use this to tap beside an object: 150 to the right
            // lands off the building, and 6 right and 48 down lands on the road below it.
            Vector3 p = ScreensScene.ScreenPoint(camera, go);
            // Invariant formatting keeps a point as the decimal separator whatever the current
            // culture, so 12.5 is sent as "12.5" and not as "12,5".
            Program.Run(System.FormattableString.Invariant($"tap {p.x + dx} {p.y + dy}"));
        }

        static EmptySlot Slot(int i) {
            // Inactive slots are included, so a slot hidden by the building put on it keeps its
            // index and can still be checked, as B1 and B5 do with Slot(1).
            return GameObject.Find("MapObjects").GetComponentsInChildren<EmptySlot>(true)[i];
        }

        static int Gold {
            // Level 1 starts with 220 gold and the Silver Knight building costs 70, so after one
            // Build the facts expect 150.
            get { return Find<ResourceBank>("WorldResourceBank").ResourceCount; }
        }

        static Building Build(int slot) {
            Tap(ControlsScene.WORLD, Slot(slot).gameObject);
            Tap("SilverKnightBuildingSelector");
            // Only active buildings are listed, so pooled ones not in use are skipped. Last takes
            // the final one in the pool's child order, which these facts treat as the one just
            // built.
            return GameObject.Find("BuildingPool").GetComponentsInChildren<Building>().Last();
        }

        static Defender[] Defenders() {
            // Only active defenders are counted, so the list is empty before anything is built and
            // after the sale in B5 has had a second to run.
            return GameObject.Find("UnitManager").GetComponentsInChildren<Defender>();
        }

        static string Top() {
            return InputLayerSystem.GetInstance().TopLayer();
        }

        static void Tap(string name) {
            // HUD and selection-panel buttons are tapped through the UI camera. TapWorld, below,
            // uses the world camera for buttons placed in the level, such as the building options.
            Tap(ControlsScene.UI, GameObject.Find(name));
        }

        static void TapWorld(string name) {
            Tap(ControlsScene.WORLD, GameObject.Find(name));
        }

        [Fact]
        public void B1TapASlotThenAnAffordableBuildingBuildsItWithTwoDefenders() {
            Tap(ControlsScene.WORLD, Slot(1).gameObject);
            // Opening the selection pauses the game, so Time.timeScale stays 0 until a building is
            // chosen or the panel is closed.
            Assert.Equal(new[] { "OpenBuildingSelection", "PauseGame" }, posted);
            Assert.Equal(0, Time.timeScale);
            Tap("SilverKnightBuildingSelector");
            Assert.Equal(new[] { "OpenBuildingSelection", "PauseGame", "ButtonClicked", "PlayerCreatedBuilding", "CloseBuildingSelection", "ResumeGame" }, posted);
            // This is the 220 starting gold less the 70 the Silver Knight building costs.
            Assert.Equal(220 - 70, Gold);
            Assert.False(Slot(1).gameObject.activeSelf);
            Assert.Equal(2, Defenders().Length);
            Assert.Equal(1, Time.timeScale);
        }

        [Fact]
        public void B1AnUnaffordableBuildingIsRefusedWithNothingWithdrawn() {
            // Withdrawing 160 of the 220 leaves 60, below the 70 price, so the selector tap
            // creates nothing.
            Find<ResourceBank>("WorldResourceBank").Withdraw(160);
            Tap(ControlsScene.WORLD, Slot(1).gameObject);
            Tap("SilverKnightBuildingSelector");
            Assert.DoesNotContain("PlayerCreatedBuilding", posted);
            // Calling TryCreateBuilding directly posts the refusal as the last notification, and
            // the gold stays at 60.
            GameObject.Find("SilverKnightBuildingSelector").GetComponent<BuildingSelector>().TryCreateBuilding();
            Assert.Equal("PlayerCreatedBuildingButCantAfford", posted.Last());
            Assert.Equal(60, Gold);
            Assert.Empty(Defenders());
        }

        [Fact]
        public void B2TabsShowTheirBuildingsAndTheChoiceStaysOnReopening() {
            Tap(ControlsScene.WORLD, Slot(1).gameObject);
            Assert.True(GameObject.Find("KnightsItems").activeSelf);
            // Find returns null for inactive objects, which shows the Mages list is hidden while
            // the Knights tab is open.
            Assert.Null(GameObject.Find("MagesItems"));
            Tap("MagesTab");
            Assert.Equal("ButtonClicked", posted.Last());
            Assert.Null(GameObject.Find("KnightsItems"));
            // The chosen tab is drawn fully opaque and the other at half alpha.
            Assert.Equal(1f, Find<UISprite>("MagesTab").alpha);
            Assert.Equal(0.5f, Find<UISprite>("KnightsTab").alpha);
            Tap("CloseSelection");
            Assert.Equal("ResumeGame", posted.Last());
            // Reopening the selection on the same slot keeps the Mages tab chosen.
            Tap(ControlsScene.WORLD, Slot(1).gameObject);
            Assert.True(GameObject.Find("MagesItems").activeSelf);
        }

        [Fact]
        public void B3OptionsOpenOnATappedBuildingAndCloseOnATapOutside() {
            Building building = Build(1);
            // Clearing after the build means the next check sees only the two option
            // notifications.
            posted.Clear();
            Tap(ControlsScene.WORLD, building.gameObject);
            Assert.Equal(new[] { "OpenBuildingOptions", "BuildingOptionsOpened" }, posted);
            // The options panel moves onto the tapped building.
            Assert.Equal(building.transform.position, GameObject.Find("BuildingOptions").transform.position);
            Assert.Equal(ControlsScene.OPTIONS_LAYER, Top());
            // A tap 150 screen units to the right misses the building and closes the options. The
            // panel is parked at (1000, 1000, 0) and input falls back to the level layer.
            Tap(ControlsScene.WORLD, building.gameObject, 150, 0);
            Assert.Equal(new Vector3(1000, 1000, 0), GameObject.Find("BuildingOptions").transform.position);
            Assert.Equal(ControlsScene.LEVEL_LAYER, Top());
        }

        [Fact]
        public void B4UpgradeWithdrawsThePriceRaisesTheLevelAndShowsTheGains() {
            Building building = Build(1);
            Tap(ControlsScene.WORLD, building.gameObject);
            // The upgrade from level 1 to 2 is priced at 60.
            Assert.Equal("60", GameObject.Find("UpgradeButton/Price").GetComponent<tk2dTextMesh>().text);
            posted.Clear();
            TapWorld("UpgradeButton");
            // Only the first three notifications are checked in order; PlayerUpgradedBuilding
            // comes somewhere after them.
            Assert.Equal(new[] { "ButtonClicked", "CloseBuildingOptions", "UpgradeBuilding" }, posted.Take(3));
            Assert.Contains("PlayerUpgradedBuilding", posted);
            // This is the 150 left after building, less the 60 upgrade.
            Assert.Equal(150 - 60, Gold);
            Assert.Equal(2, building.Level);
            UpgradeInfo info = building.GetComponentInChildren<UpgradeInfo>();
            // Every label of the upgrade info shows a gain and so starts with "+". Three seconds
            // later the info is hidden.
            Assert.All(info.GetComponentsInChildren<tk2dTextMesh>(), label => Assert.StartsWith("+", label.text));
            Run(3);
            Assert.False(info.gameObject.activeSelf);
        }

        [Fact]
        public void B4UpgradeIsRefusedWhenUnaffordableAndAtTheMaximumLevel() {
            Building building = Build(1);
            // Withdrawing 100 of the 150 leaves 50, below the 60 upgrade price, so the direct
            // TryUpgrade is refused and the level stays 1.
            Find<ResourceBank>("WorldResourceBank").Withdraw(100);
            Tap(ControlsScene.WORLD, building.gameObject);
            GameObject.Find("UpgradeButton").GetComponent<UpgradeButton>().TryUpgrade();
            Assert.Equal("UpgradeBuildingButCantAfford", posted.Last());
            Assert.Equal(1, building.Level);
            // The deposit makes 1050. The four tries below upgrade from 1 to 2, 2 to 3 and 3 to 4
            // for 60, 90 and 130. The fourth try finds the building at its maximum, so the level
            // is 4, the price shows MAX, and 1050 - 280 = 770 gold is left.
            Find<ResourceBank>("WorldResourceBank").Deposit(1000);
            for (int i = 0; i < 4; ++i) {
                Tap(ControlsScene.WORLD, building.gameObject);
                GameObject.Find("UpgradeButton").GetComponent<UpgradeButton>().TryUpgrade();
            }
            Assert.Equal(4, building.Level);
            Assert.Equal("MAX", GameObject.Find("UpgradeButton/Price").GetComponent<tk2dTextMesh>().text);
            Assert.Equal(1050 - 60 - 90 - 130, Gold);
        }

        [Fact]
        public void B5SellingTakesTwoTapsRefundsAndFreesTheSlot() {
            Building building = Build(1);
            Tap(ControlsScene.WORLD, building.gameObject);
            // The first tap only arms the sale: the button switches to its SellConfirm sprite and
            // nothing is recovered yet.
            TapWorld("RecoverButton");
            Assert.Equal("SellConfirm", Find<tk2dSprite>("RecoverButton").CurrentSprite.name);
            Assert.DoesNotContain("RecoverBuilding", posted);
            TapWorld("RecoverButton");
            Assert.Contains("BuildingRecovered", posted);
            // Selling refunds 28 of the 70 paid, so 150 becomes 178, and the freed slot is active
            // again.
            Assert.Equal(150 + 28, Gold);
            Assert.True(Slot(1).gameObject.activeSelf);
            // A second later the defenders are gone and the button is back to its Sell sprite.
            Run(1);
            Assert.Empty(Defenders());
            Assert.Equal("Sell", Find<tk2dSprite>("RecoverButton").CurrentSprite.name);
        }

        [Fact]
        public void B6ARallyOnThePathInsideTheRadiusMovesTheDefendersThere() {
            Building building = Build(1);
            // At level 4 the rally reaches two tiles out of the building: the road below it.
            Find<ResourceBank>("WorldResourceBank").Deposit(1000);
            // Three upgrades take the building from level 1 to 4, paid from the 1150 gold now
            // held.
            for (int i = 0; i < 3; ++i) {
                Tap(ControlsScene.WORLD, building.gameObject);
                GameObject.Find("UpgradeButton").GetComponent<UpgradeButton>().TryUpgrade();
            }
            Tap(ControlsScene.WORLD, building.gameObject);
            TapWorld("RallyButton");
            Assert.Equal(ControlsScene.RALLY_UI_LAYER, Top());
            // While the rally is being set, the radius indicator shows its items.
            Assert.NotEmpty(GameObject.Find("RadiusIndicator").GetComponentsInChildren<SwarmItem>());
            posted.Clear();
            // A tap 6 right and 48 down from the building lands on the road, inside the level 4
            // radius.
            Tap(ControlsScene.WORLD, building.gameObject, 6, -48);
            // RallyPointChanged is filtered out, so the check holds however many of those are
            // posted.
            Assert.Equal(new[] { "ButtonClicked", "SetRallyEnded" }, posted.Where(p => p != "RallyPointChanged"));
            Assert.Equal(ControlsScene.LEVEL_LAYER, Top());
            Assert.False(building.RallyPoint.PointsToBuilding);
            Vector3 rally = building.RallyPoint.WorldPosition;
            Run(3);
            // After three seconds every defender is within 0.2 of the rally point, measured as the
            // X distance plus the Y distance.
            Assert.All(Defenders(), d => Assert.True(Mathf.Abs(d.transform.position.x - rally.x) + Mathf.Abs(d.transform.position.y - rally.y) < 0.2f));
        }

        [Fact]
        public void B6ARallyOutsideTheRadiusIsShownAsWrongAndSettingGoesOn() {
            Building building = Build(1);
            Tap(ControlsScene.WORLD, building.gameObject);
            TapWorld("RallyButton");
            posted.Clear();
            // A tap 100 screen units to the right is outside the level 1 radius. Only
            // SetRallyInvalid is posted, a wrong-rally marker shows, and the rally layer stays on
            // top until CancelRally is tapped.
            Tap(ControlsScene.WORLD, building.gameObject, 100, 0);
            Assert.Equal(new[] { "SetRallyInvalid" }, posted);
            Assert.True(GameObject.Find("WrongRallyPointPool").GetComponentInChildren<FadeThenKill>().gameObject.activeSelf);
            Assert.Equal(ControlsScene.RALLY_UI_LAYER, Top());
            Tap("CancelRally");
            Assert.Equal(ControlsScene.LEVEL_LAYER, Top());
        }

        [Fact]
        public void B7ALockedBuildingShowsNoPriceUntilUnlockedForTheNextLevel() {
            Tap(ControlsScene.WORLD, Slot(1).gameObject);
            Tap("MagesTab");
            // A locked building shows "?" as its price, and tapping it spends nothing.
            Assert.Equal("?", GameObject.Find("FireMageBuildingSelector/Price").GetComponent<tk2dTextMesh>().text);
            Tap("FireMageBuildingSelector");
            Assert.Equal(220, Gold);
            Tap("CloseSelection");
            // The unlock is posted and the level is reloaded. The reload restores the 220 gold, so
            // building the Fire Mage for 100 leaves 120.
            Program.Run("post UnlockBuilding BuildingId=FireMageBuilding ShowPrompt=false");
            Post("RequestLoadLevel");
            Run(0.1f);
            Post("CloseBuildStructureTutorial");
            Tap(ControlsScene.WORLD, Slot(1).gameObject);
            Assert.Equal("100", GameObject.Find("FireMageBuildingSelector/Price").GetComponent<tk2dTextMesh>().text);
            Tap("FireMageBuildingSelector");
            Assert.Equal(120, Gold);
        }

        [Fact]
        public void B8GoldShowsOnTheHudAndSelectorsFollowWhatIsAffordable() {
            tk2dTextMesh hud = Find<tk2dTextMesh>("WorldResourceBank");
            // The HUD text follows the bank: 220 at first, then 150 after a build.
            Assert.Equal("220", hud.text);
            Build(1);
            Assert.Equal("150", hud.text);
            // Withdrawing 71 of 150 leaves 79. At that amount the Dark Knight selector is drawn
            // disabled with a red price, while the Silver Knight at 70 stays idle. Depositing 30
            // makes 109, enough for the Dark Knight, and its selector turns idle again while the
            // panel is still open.
            Find<ResourceBank>("WorldResourceBank").Withdraw(71);
            Tap(ControlsScene.WORLD, Slot(2).gameObject);
            BuildingSelector dark = Find<BuildingSelector>("DarkKnightBuildingSelector");
            Assert.Equal("GenericButtonDisabledSliced", dark.GetComponent<tk2dSprite>().CurrentSprite.name);
            Assert.Equal(Color.red, GameObject.Find("DarkKnightBuildingSelector/Price").GetComponent<tk2dTextMesh>().color);
            Assert.Equal("GenericButtonIdleSliced", Find<tk2dSprite>("SilverKnightBuildingSelector").CurrentSprite.name);
            Find<ResourceBank>("WorldResourceBank").Deposit(30);
            Assert.Equal("GenericButtonIdleSliced", dark.GetComponent<tk2dSprite>().CurrentSprite.name);
            Assert.Equal("109", hud.text);

            // Once the bank is gone, its gold is no longer answered.
            Object.DestroyImmediate(hud.gameObject);
            Assert.Throws<System.Exception>(() => Common.Query.QuerySystem.Query<int>("GetRemainingWorldResource"));
        }

        [Fact]
        public void B9FreezeSpendsAChargeOnEveryCrawlerAndStopsWithoutCharges() {
            Post("StartWavesRequested");
            // One second into the waves the freeze is still cooling down. After 4.5 seconds more,
            // SpellReady has been posted.
            Run(1);
            Tap("FreezeButton");
            Assert.Equal("UsedPowerUpButStillOnCooldown", posted.Last());
            Run(4.5f);
            Assert.Contains("SpellReady", posted);
            int crawlers = GameObject.Find("UnitManager").GetComponentsInChildren<Crawler>().Length;
            Assert.True(crawlers > 0);
            posted.Clear();
            Tap("FreezeButton");
            Assert.Equal(new[] { "ButtonClicked", "FreezePowerUpRequested" }, posted.Take(2));
            // One FreezeCrawler is posted for each crawler, counting the active crawlers just
            // before the cast.
            Assert.Equal(crawlers, posted.Count(p => p == "FreezeCrawler"));
            // The charges are the player's (3 to start with).
            Assert.Equal("2", Find<tk2dTextMesh>("FreezePowerUp").text);
            // Two more casts, each after 5.1 seconds of cooldown, use up the last two of the three
            // charges.
            for (int i = 0; i < 2; ++i) {
                Run(5.1f);
                Tap("FreezeButton");
            }
            Assert.Equal("0", Find<tk2dTextMesh>("FreezePowerUp").text);
            // With no charges left and the cooldown over, the tap requests nothing and the button
            // turns red.
            Run(5.1f);
            posted.Clear();
            Tap("FreezeButton");
            Assert.DoesNotContain("FreezePowerUpRequested", posted);
            Assert.Equal(Color.red, Find<tk2dSprite>("FreezeButton").color);
            // The charges used are saved when the level ends.
            Post("LevelFailed");
            Assert.Equal("0", GameObject.Find("DatabaseBootstrap").GetComponent<DatabaseBootstrap>().Entries.GetValue(PlayerProfileProperty.FREEZE_COUNT));
        }

        [Fact]
        public void B10DamageAllKillsTheCrawlers() {
            Post("StartWavesRequested");
            // After 5.1 seconds a crawler has walked in and the cooldown has run out. The cast
            // kills the crawler and leaves 2 of the 3 charges.
            Run(5.1f);
            Crawler crawler = GameObject.Find("UnitManager").GetComponentsInChildren<Crawler>().First();
            Tap("DamageAllButton");
            Assert.Contains("DamageAllPowerUpRequested", posted);
            Assert.True(crawler.Life.IsDead);
            Assert.Equal("2", Find<tk2dTextMesh>("DamageAllPowerUp").text);
        }

        /// <summary>Level 3 loads: levels 1 and 2 disable the spells.</summary>
        static void LoadSpellLevel() {
            Program.Run("post SetCurrentLevel LevelNumber=3");
            Post("RequestLoadLevel");
            Run(0.1f);
        }

        /// <summary>Waves start, a crawler walks in and the spells' cooldowns run out; the spell is tapped and aimed at the crawler.</summary>
        Crawler Cast(string spell) {
            LoadSpellLevel();
            Post("StartWavesRequested");
            Run(3.1f);
            Crawler crawler = GameObject.Find("UnitManager").GetComponentsInChildren<Crawler>().First();
            Tap(spell + "Button");
            // The spell waits for a target, with the target cover layer on top until the world
            // tap.
            Assert.Equal(ControlsScene.TARGET_COVER_LAYER, Top());
            posted.Clear();
            Tap(ControlsScene.WORLD, crawler.gameObject);
            return crawler;
        }

        [Fact]
        public void B11FireblastDamagesTheCrawlersAroundTheTargetThenCoolsDown() {
            Crawler crawler = Cast("Fireblast");
            // The cast posts ExecuteShockPowerUp and RequestShockEffect first and TargetSelected
            // among the rest, and the target crawler loses hit points.
            Assert.Equal(new[] { "ExecuteShockPowerUp", "RequestShockEffect" }, posted.Take(2));
            Assert.Contains("TargetSelected", posted);
            Assert.True(crawler.Life.HitPoints < crawler.Life.MaxHp);
            Assert.Equal(ControlsScene.LEVEL_LAYER, Top());
            // Tapped again at once, the spell is still cooling down. After 3.1 seconds it starts
            // targeting again, so its cooldown is no longer than that.
            Tap("FireblastButton");
            Assert.Contains("UsedPowerUpButStillOnCooldown", posted);
            // Cast again, it waits for its own target.
            Run(3.1f);
            Tap("FireblastButton");
            Assert.Equal(ControlsScene.TARGET_COVER_LAYER, Top());
        }

        [Fact]
        public void B13HealShowsTheDefendersLivesAndHealsThoseAroundTheTarget() {
            LoadSpellLevel();
            Building building = Build(1);
            // The first defender takes 30 damage before the waves, so the heal has something to
            // restore.
            Life life = Defenders()[0].GetComponent<Life>();
            life.TakeDamage(30);
            Post("StartWavesRequested");
            Run(3.1f);
            Tap("HealButton");
            Assert.Contains("HealPowerUpSelected", posted);
            // Choosing the heal shows every defender's life bar, with the renderer under its
            // LifeView enabled.
            Assert.All(Defenders(), d => Assert.True(d.GetComponentInChildren<LifeView>().GetComponentInChildren<Renderer>().enabled));
            posted.Clear();
            // Tapping the building aims the heal at its defenders. The hurt one is back to full,
            // and 3.5 seconds later the life bars are hidden again.
            Tap(ControlsScene.WORLD, building.gameObject);
            Assert.Equal(new[] { "ExecuteHealPowerUp", "RequestHealAreaEffect", "RequestHealEffect" }, posted.Take(3));
            Assert.Equal(life.MaxHp, life.HitPoints);
            Run(3.5f);
            Assert.All(Defenders(), d => Assert.False(d.GetComponentInChildren<LifeView>().GetComponentInChildren<Renderer>().enabled));
        }

        [Fact]
        public void B14CancellingATargetedSpellLeavesItReadyWithoutCooldown() {
            LoadSpellLevel();
            Post("StartWavesRequested");
            Run(3.1f);
            Tap("FireblastButton");
            // The cancel button has to take touches on the target layer while the spell waits for
            // a target.
            Assert.True(InputLayerSystem.GetInstance().RespondsToTouchPosition(ScreensScene.ScreenPoint(ControlsScene.UI, GameObject.Find("CancelTarget")),
                Find<InputLayer>(ControlsScene.TARGET_LAYER)));
            posted.Clear();
            Tap("CancelTarget");
            // Cancelling posts exactly these two notifications. The next tap on the button
            // requests targeting again rather than reporting a cooldown.
            Assert.Equal(new[] { "CancelTargetSelection", "TargettingCancelled" }, posted);
            Assert.Equal(ControlsScene.LEVEL_LAYER, Top());
            Tap("FireblastButton");
            Assert.Contains("TargetedPowerUpRequested", posted);
        }

        [Fact]
        public void B15TheSpaceKeyFiresFireblastAsItsButtonWould() {
            LoadSpellLevel();
            Post("StartWavesRequested");
            Run(3.1f);
            posted.Clear();
            // The key goes through the same command interface as the taps.
            Program.Run("key Space");
            Assert.Equal(new[] { "ExecuteUnlimitedPowerUp", "TargetedPowerUpRequested", "TargettingStarted" }, posted);
            Assert.Equal(ControlsScene.TARGET_COVER_LAYER, Top());
        }

        [Fact]
        public void B16PauseStopsTheWorldUntilResumedAndTheMenuRestartsOrLeaves() {
            // A shock effect is requested directly, so that the effects manager's particle system
            // can be checked for pausing.
            NotificationInstance shock = FrequentNotifications.Start("RequestShockEffect");
            shock.AddParameter("Position", Vector3.zero);
            FrequentNotifications.Post(shock);
            ParticleSystem effect = GameObject.Find("EffectsManager").GetComponentInChildren<ParticleSystem>();
            posted.Clear();
            Tap("PauseButton");
            Assert.Equal(new[] { "PauseTapped", "PauseGame" }, posted);
            Assert.Equal(0, Time.timeScale);
            // Pausing also pauses sprite animation and particles, not only Time.timeScale.
            Assert.True(tk2dSpriteAnimator.g_Paused);
            Assert.True(effect.isPaused);
            // After a short run, the game menu's layer is on top.
            Run(0.1f);
            Assert.Equal(GameMenu.LAYER_NAME, Top());
            Tap("Resume");
            // Skip(2) passes the pause's PauseTapped and PauseGame, which leaves only the resume's
            // two notifications.
            Assert.Equal(new[] { "CloseGameMenu", "ResumeGame" }, posted.Skip(2));
            Assert.Equal(1, Time.timeScale);
            Assert.False(tk2dSpriteAnimator.g_Paused);
            Assert.False(effect.isPaused);
            Tap("PauseButton");
            Run(0.1f);
            Tap("Restart");
            // Skip(6) passes the two notifications from each of the first pause, the resume and
            // the second pause.
            Assert.Equal(new[] { "ResetLevel", "RestartLevel", "ReclaimObjects" }, posted.Skip(6).Take(3));
            Assert.Contains("LevelLoaded", posted.Skip(6));
            // After the restart the build tutorial is closed again, as in the constructor.
            Run(0.1f);
            Post("CloseBuildStructureTutorial");
            Tap("PauseButton");
            Run(0.1f);
            posted.Clear();
            Tap("ToLevelSelect");
            Assert.Equal(new[] { "OpenLevelSelectTapped", "RequestOpenLevelSelect" }, posted.Take(2));
            Assert.Contains("OpenLevelSelect", posted);
        }

        [Fact]
        public void B17GameSpeedTogglesBetweenOneAndTwoAndResetsOnLoad() {
            Tap("TimeScaleButton");
            Assert.Equal(new[] { "PlayerTimeScale" }, posted);
            // The first tap doubles the game speed and switches the icon; the second restores 1.
            Assert.Equal(2, Time.timeScale);
            Assert.Equal("Timescale2", GameObject.Find("TimeScaleButton/Icon").GetComponent<tk2dSprite>().CurrentSprite.name);
            Tap("TimeScaleButton");
            Assert.Equal(1, Time.timeScale);
            // The third tap leaves the speed at 2 going into the reload, which resets it to 1 and
            // the icon to Timescale1.
            Tap("TimeScaleButton");
            Post("RequestLoadLevel");
            Run(0.1f);
            Post("CloseBuildStructureTutorial");
            Assert.Equal(1, Time.timeScale);
            Assert.Equal("Timescale1", GameObject.Find("TimeScaleButton/Icon").GetComponent<tk2dSprite>().CurrentSprite.name);
        }

        [Fact]
        public void B18TutorialsPauseForTheFirstBuildingThenPointAtAFreeSlotWhileGoldLasts() {
            Post("OpenBuildStructureTutorial");
            // The opened tutorial pauses the game and blocks the slot tap until OK is pressed.
            Assert.Equal(0, Time.timeScale);
            Tap(ControlsScene.WORLD, Slot(1).gameObject);
            Assert.DoesNotContain("OpenBuildingSelection", posted);
            Tap("OkButton");
            Assert.Equal(1, Time.timeScale);
            Build(1);
            GameObject hint = GameObject.Find("CallMoreWarriorsTutorial/Arrow");
            // The arrow sits 0.06 to the right of the free Slot(0) along X, checked to 3 decimal
            // places.
            Assert.Equal(Slot(0).transform.position.x + 0.06f, hint.transform.position.x, 3);
            // Two more buildings leave 220 - 3 × 70 = 10 gold, and the arrow is gone.
            Build(0);
            Build(2);
            Assert.Null(GameObject.Find("CallMoreWarriorsTutorial/Arrow"));
        }
    }
}
