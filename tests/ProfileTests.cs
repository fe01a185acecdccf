/*
 * Checks the player profile layer on the title scene: property text views, int resources tied to
 * profile keys, bought consumables, the max level, crawler discovery, spell upgrade pips, commands
 * that should do nothing, and soft currency. The constructor only adds the title scene to a
 * builder kept in a field, so a test can add its own objects before Boot loads the scene and runs
 * 0.1 s. Two tests load the scene themselves instead: P5 adds more scenes to the same builder, and
 * P8 uses a builder of its own. Profile values are read and written as strings through the
 * DatabaseBootstrap entries, and property changes go out through signal Dispatch calls.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Common.Notification;
using Common.Query;
using Example;
using Game;
using UnityEngine;
using Xunit;

namespace Tests {
    public class ProfileTests : World {
        /// <summary>
        /// Shared by the constructor, IntResource and Boot. Objects added after Load would not
        /// belong to the loaded scene.
        /// </summary>
        private readonly SceneBuilder scene = new SceneBuilder();

        public ProfileTests() {
            TitleScene.Build(scene);
        }

        /// <summary>
        /// Must come after every object a test adds to the builder.
        /// </summary>
        void Boot() {
            scene.Load();
            Run(0.1f);
        }

        /// <summary>
        /// The profile's key-value store; values are strings.
        /// </summary>
        static IPlayerProfilePropertyEntries Entries() {
            return GameObject.Find("DatabaseBootstrap").GetComponent<DatabaseBootstrap>().Entries;
        }

        static string Text(string name) {
            return GameObject.Find(name).GetComponent<tk2dTextMesh>().text;
        }

        /// <summary>
        /// Passes the amount as an ObscuredInt through its implicit conversion from int, with an
        /// actor description naming Level1.
        /// </summary>
        static void PostCurrency(string id, int value) {
            NotificationInstance notification = NotificationSystem.GetInstance().Start(id);
            ObscuredInt obscured = value;
            notification.AddParameter("ResourceValue", obscured);
            notification.AddParameter("ActorDescription", "Level: Level1");
            NotificationSystem.GetInstance().Post(notification);
        }

        /// <summary>
        /// Builds a root named after the key holding a ResourceBank and a view that ties the bank
        /// to that profile key. The Add call returns the bank, which is handed to the view's field.
        /// It must run before Boot.
        /// </summary>
        ResourceBank IntResource(string key) {
            GameObject go = scene.Root(key + "Resource");
            SceneBuilder.Add<NotificationSystemComponent>(go);
            SceneBuilder.Add<PlayerProfileIntResourceView>(go, "key", key, "resourceBank", SceneBuilder.Add<ResourceBank>(go));
            return go.GetComponent<ResourceBank>();
        }

        [Fact]
        public void P1_BootstrapCreatesTheContextThatInjectsTheSceneObjects() {
            Boot();
            // Bootstrapping is expected to inject this handler's field.
            Assert.NotNull(GameObject.Find("ConsumablePowerUpPurchaseHandler").GetComponent<ConsumablePowerUpPurchaseHandler>().incrementPlayerProperty);
        }

        [Fact]
        public void P2_PropertyViewShowsItsKeyAndRefreshesOnlyOnItsKey() {
            Boot();
            // The view shows the stored max level, 1, once booted.
            Assert.Equal("1", Text("MaxLevel"));
            new SetIntPlayerPropertySignal().Dispatch(PlayerProfileProperty.MAX_LEVEL, 4);
            Assert.Equal("4", Text("MaxLevel"));
            // Writing the store directly raises no signal, so the view stays at 4 when the next
            // dispatch is for a different key.
            Entries().SetValue(PlayerProfileProperty.MAX_LEVEL, "5");
            new SetIntPlayerPropertySignal().Dispatch(PlayerProfileProperty.GAME_OPEN_COUNT, 2);
            Assert.Equal("4", Text("MaxLevel"));

            // A destroyed view's text is left alone.
            tk2dTextMesh shown = GameObject.Find("MaxLevel").GetComponent<tk2dTextMesh>();
            // DestroyImmediate removes the object at once, so the dispatch below reaches a view
            // that is already destroyed.
            UnityEngine.Object.DestroyImmediate(shown.gameObject);
            new SetIntPlayerPropertySignal().Dispatch(PlayerProfileProperty.MAX_LEVEL, 6);
            Assert.Equal("4", shown.text);
        }

        [Fact]
        public void P3_IntResourceLoadsOnLevelLoadedAndSavesOnLevelEnd() {
            ResourceBank bank = IntResource(PlayerProfileProperty.FREEZE_COUNT);
            Boot();
            // The bank is loaded from the profile's stored freeze count, 3, during boot.
            Assert.Equal(3, bank.ResourceCount);
            bank.Withdraw(1);
            Post("LevelCompleted");
            // 3 − 1 = 2 is saved when the level ends.
            Assert.Equal("2", Entries().GetValue(PlayerProfileProperty.FREEZE_COUNT));
            bank.Withdraw(2);
            Post("LevelFailed");
            // The value written here reaches the bank only on the next LevelLoaded. Until then the
            // bank keeps 0, from 2 − 2.
            Entries().SetValue(PlayerProfileProperty.FREEZE_COUNT, "7");
            Assert.Equal(0, bank.ResourceCount);
            Post("LevelLoaded");
            Assert.Equal(7, bank.ResourceCount);

            // A destroyed view's bank is left alone.
            UnityEngine.Object.DestroyImmediate(bank.gameObject);
            new SetIntPlayerPropertySignal().Dispatch(PlayerProfileProperty.FREEZE_COUNT, 1);
            Assert.Equal(7, bank.ResourceCount);
        }

        [Fact]
        public void P4_BoughtConsumableAddsOneAndRefreshesItsResource() {
            ResourceBank bank = IntResource(PlayerProfileProperty.FIREBOMB_COUNT);
            Boot();
            NotificationSystem.GetInstance().Post("AddConsumable", n => n.AddParameter("Property", PlayerProfileProperty.FIREBOMB_COUNT));
            // One is added to the stored 3, and the bank is refreshed to match.
            Assert.Equal("4", Entries().GetValue(PlayerProfileProperty.FIREBOMB_COUNT));
            Assert.Equal(4, bank.ResourceCount);
        }

        [Fact]
        public void P5_MaxLevelIsReadSavedAndBroadcast() {
            ScreensScene.Build(scene);
            LevelScene.Build(scene);
            scene.Load();
            // Written before the scene runs, so the level progression reads 2 at start.
            Entries().SetValue(PlayerProfileProperty.MAX_LEVEL, "2");
            Run(0.1f);
            Post("OpenLevelSelect");
            Run(0.1f);
            Assert.Equal(2, QuerySystem.Query<int>("GetMaxLevel"));
            // The level select's button of level 3 shows once the max level reaches it.
            GameObject target = GameObject.Find("LevelButtons").transform.Find("Level3").gameObject;
            // With max level 2, the Level3 button is hidden and Level2 is shown.
            Assert.False(target.activeSelf);
            Assert.True(GameObject.Find("Level2").activeSelf);

            NotificationSystem.GetInstance().Post("LevelCompleted", n => n.AddParameter("LevelName", "Level2"));
            // Completing Level2, the current max level, raises it to 3; the button and the
            // MaxLevel text follow at once.
            Assert.Equal("3", Entries().GetValue(PlayerProfileProperty.MAX_LEVEL));
            Assert.True(target.activeSelf);
            Assert.Equal("3", Text("MaxLevel"));
        }

        [Fact]
        public void P6_FirstSightingOfACrawlerIsAnnouncedOnce() {
            Boot();
            CrawlerDiscoveryManagerView view = GameObject.Find("CrawlerDiscoveryManager").GetComponent<CrawlerDiscoveryManagerView>();
            view.NotifyCrawlerCreated("Goblin");
            view.NotifyCrawlerCreated("Goblin");
            view.NotifyCrawlerCreated("Ogre");
            // The second Goblin is not announced again, so two crawler kinds give two
            // notifications.
            Assert.Equal(2, posted.FindAll(id => id == "NewCrawlerDiscovered").Count);
        }

        [Fact]
        public void P7_SpellUpgradeShowsTheLastUnlockedItemOfTheTree() {
            GameObject tree = scene.Root("ShopItemTree");
            SceneBuilder.Add<ShopItemTree>(tree, "xmlFile", EngineHost.TextAsset("ShopTree",
                "<ShopItemTree><Item id='Ice1' state='PURCHASED'><Item id='Ice2' state='UNLOCKED'><Item id='Ice3'/></Item></Item></ShopItemTree>"));
            GameObject spell = scene.Root("IceSpell");
            tk2dSprite[] pips = new tk2dSprite[3];
            SpellLevelToggle[] toggles = new SpellLevelToggle[3];
            // Three pips, each a child holding a sprite and a toggle bound to that sprite.
            for (int i = 0; i < 3; ++i) {
                GameObject pip = SceneBuilder.Child("Pip" + i, spell);
                pips[i] = SceneBuilder.Add<tk2dSprite>(pip);
                toggles[i] = SceneBuilder.Add<SpellLevelToggle>(pip, "sprite", pips[i]);
            }
            // Toggles and shop ids pair up by index.
            SpellLevelView levels = SceneBuilder.Add<SpellLevelView>(spell, "toggles", toggles, "spellLevelShopIds", new[] { "Ice1", "Ice2", "Ice3" });
            SceneBuilder.Add<SpellUpgradeShopItem>(spell, "rootShopItemId", "Ice1", "levelView", levels);
            Boot();
            // Only the purchased Ice1 lights its pip; the merely unlocked Ice2 stays off.
            Assert.Equal(new[] { "UpgradeOn", "UpgradeOff", "UpgradeOff" }, Array.ConvertAll(pips, p => p.CurrentSprite.name));

            ShopItemNode ice2 = tree.GetComponent<ShopItemTree>().NodesMap["Ice2"];
            ice2.Purchase();
            // Purchasing alone does not refresh the pips: the mediator's signal is dispatched so
            // the view recounts.
            spell.GetComponent<SpellUpgradeShopItemMediator>().shopItemPurchased.Dispatch(ice2);
            Assert.Equal(new[] { "UpgradeOn", "UpgradeOn", "UpgradeOff" }, Array.ConvertAll(pips, p => p.CurrentSprite.name));
        }

        [Fact]
        public void P8_ManagerLoadsTheStoredBalance() {
            SceneBuilder own = new SceneBuilder();
            // Built without the title scene: only the store, holding 120 shards, and the currency
            // manager.
            SceneBuilder.Add<DatabaseBootstrap>(own.Root("DatabaseBootstrap"), "entries", ProfileScene.Entries(PlayerProfileProperty.NUM_SHARDS, "120"));
            SceneBuilder.Add<SoftCurrencyManager>(own.Root("SoftCurrencyManager"));
            own.Load();
            Run(0.1f);
            Assert.Equal(120, QuerySystem.Query<int>("GetSoftCurrencyCount"));
        }

        [Fact]
        public void P9_NullCommandSignalsDispatchAndChangeNothing() {
            Boot();
            // Cleared after boot so that only the signals below are checked for posts.
            posted.Clear();
            new GameOpenedSignal().Dispatch();
            new SaveLevelPerformanceSignal().Dispatch("Level1", 3);
            new LoadLevelPerformanceSignal().Dispatch(null);
            new SaveSoftCurrencySignal().Dispatch(5);
            new AddSoftCurrencyLogSignal().Dispatch(new SoftCurrencyLogData());
            new PurchaseShopItemSignal().Dispatch(null);
            new CreateShopItemTreeIfMissingSignal().Dispatch(null);
            new ClearPurchasesSignal().Dispatch();
            new SaveDiscoveredCrawlersSignal().Dispatch();
            new LoadDiscoveredCrawlersSignal().Dispatch();
            // Dispatched twice to show that repeating it changes nothing either.
            new UpgradeDatabaseSignal().Dispatch();
            new UpgradeDatabaseSignal().Dispatch();
            Assert.Empty(posted);
            // The whole store must still equal the defaults.
            Assert.Equal(string.Join(",", ProfileScene.DEFAULTS), Dump());
        }

        static string Dump() {
            PlayerProfileProperty[] entries = Entries().Entries;
            // Flattens key and value pairs into one comma-joined list, the same layout as the
            // joined DEFAULTS.
            return string.Join(",", Array.ConvertAll(entries, e => e.Key + "," + e.Value));
        }

        [Fact]
        public void S1_DepositAndWithdrawChangeTheBalanceAndItsView() {
            Boot();
            PostCurrency("DepositSoftCurrency", 30);
            // A deposit ends by posting SoftCurrencyChanged and updates the SoftCurrency text.
            Assert.Equal("SoftCurrencyChanged", posted[posted.Count - 1]);
            Assert.Equal("30", Text("SoftCurrency"));
            IQueryRequest request = QuerySystem.Start("CanAffordWithSoftCurrency");
            request.AddParameter("SoftCurrencyPrice", 31);
            // A price of 31 is above the balance of 30, so it cannot be afforded.
            Assert.False(QuerySystem.Complete<bool>());

            PostCurrency("WithdrawSoftCurrency", 30);
            Assert.Equal("0", Text("SoftCurrency"));
            // An uncovered withdrawal fails its assertion and leaves the balance.
            Assert.ThrowsAny<Exception>(() => PostCurrency("WithdrawSoftCurrency", 1));
            // The failed withdrawal of 1 from 0 leaves the count at 0.
            Assert.Equal(0, QuerySystem.Query<int>("GetSoftCurrencyCount"));
        }
    }
}
