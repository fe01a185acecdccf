/*
 * Tests drive the shop through the running game rather than through its classes. ShopWorld builds
 * and loads the title, screens and shop scenes, optionally with the combat level, and lets time
 * run. The tests then post notifications, tap buttons at their screen points through Program.Run,
 * and read results back from queries, the top input layer and the `posted` list of notifications.
 * All helpers use the same global NotificationSystem, QuerySystem and InputLayerSystem, so each
 * test depends on the order of its posts and Run calls.
 */
using System.Globalization;
using System.Linq;
using Common.Notification;
using Common.Query;
using Example;
using Game;
using Game.Input;
using UnityEngine;
using Xunit;

namespace Tests {
    /// <summary>The boot scene with the shop (and, when asked, the level's combat world and screens).</summary>
    public abstract class ShopWorld : World {
        /// <summary>
        /// Scene roots searched by Find, in this order; the first root holding a matching name
        /// wins, so a name in two roots resolves to the earlier one.
        /// </summary>
        static readonly string[] ROOTS = { "Shop", "ShopPopups", "InAppPurchases", "InAppPurchaseConfirmation" };

        /// <summary>
        /// When level is true, the combat scene and the screens' level parts are added around the
        /// usual title, screens and shop scenes; only UnitUpgradeTests passes true.
        /// </summary>
        protected ShopWorld(bool level) {
            SceneBuilder scene = new SceneBuilder();
            TitleScene.Build(scene);
            if (level) {
                CombatScene.Level(scene);
            }
            ScreensScene.Build(scene);
            if (level) {
                ScreensScene.Level(scene);
            }
            ShopScene.Build(scene);
            scene.Load();
            // The title screen has opened (and popped its lock layer) before the shop is used.
            Run(0.6f);
        }

        /// <summary>
        /// The parameters alternate name and value, so Post("DepositSoftCurrency", "ResourceValue",
        /// 150, "ActorDescription", "Test") adds two parameters; an odd count makes parameters[i +
        /// 1] throw, and a non-string name fails the cast.
        /// </summary>
        protected static void Post(string id, params object[] parameters) {
            NotificationInstance notification = NotificationSystem.GetInstance().Start(id);
            for (int i = 0; i < parameters.Length; i += 2) {
                notification.AddParameter((string)parameters[i], parameters[i + 1]);
            }
            NotificationSystem.GetInstance().Post(notification);
        }

        /// <summary>An object of the shop's scene roots, found even while it is inactive.</summary>
        protected static GameObject Find(string name) {
            foreach (string root in ROOTS) {
                // GetComponentsInChildren(true) includes inactive children, so hidden views such
                // as PurchaseConfirmation are found; GameObject.Find only returns active objects,
                // so each root itself must be active.
                Transform found = System.Array.Find(GameObject.Find(root).GetComponentsInChildren<Transform>(true), t => t.name == name);
                if (found != null) {
                    return found.gameObject;
                }
            }
            // Null when no root holds the name; Tap would then pass null on to ScreenPoint.
            return null;
        }

        protected static void Tap(string button) {
            // The button is mapped to a screen point with the UI camera and formatted with the
            // invariant culture, so the command always uses a dot for decimals, e.g. "tap 512.5
            // 300".
            Vector3 point = ScreensScene.ScreenPoint(ScreensScene.UI_CAMERA, Find(button));
            Program.Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", point.x, point.y));
        }

        protected static string TopLayer() {
            return InputLayerSystem.GetInstance().TopLayer();
        }

        protected static ShopItemState State(string itemId) {
            // The query is started with its parameter first, then completed; Complete reads the
            // query that Start set up.
            QuerySystem.Start("GetShopItemNode").AddParameter("ShopItemId", itemId);
            return QuerySystem.Complete<ShopItemNode>().State;
        }

        protected static int Shards() {
            return QuerySystem.Query<int>("GetSoftCurrencyCount");
        }

        protected static void Deposit(int shards) {
            Post("DepositSoftCurrency", "ResourceValue", shards, "ActorDescription", "Test");
        }

        /// <summary>Deposits shards, opens the shop, and taps the item's buy button.</summary>
        protected static void OpenShopAndBuy(int shards, string itemId) {
            Deposit(shards);
            Post("RequestOpenShop");
            // 0.6 s covers the opening fade; at 0.2 s the shop is still behind LockInputLayer.
            Run(0.6f);
            Tap(itemId + "BuyButton");
        }

    }

    public class ShopTests : ShopWorld {
        public ShopTests() : base(false) {
        }

        [Fact]
        public void ShopOpensAndClosesThroughItsFades() {
            Post("RequestOpenShop");
            Run(0.2f);
            // Mid-fade, the lock layer is on top, so taps cannot reach the shop yet.
            Assert.Equal("LockInputLayer", TopLayer());
            Run(0.4f);
            Assert.True(Find("ShopView").activeSelf);
            Assert.Equal(ShopScene.SHOP_ABOVE_MASK_INPUT_LAYER, TopLayer());
            Assert.Contains("ShopOpened", posted);

            Post("RequestCloseShop");
            Run(0.6f);
            Assert.False(Find("ShopView").activeSelf);
            Assert.Equal(TitleScene.TITLE_INPUT_LAYER, TopLayer());
            Assert.Equal("ShopClosed", posted[posted.Count - 1]);
        }

        [Fact]
        public void BuyingAnAffordableItemPostsItsEffectAndWithdrawsItsPrice() {
            // 150 shards buy the 100-shard Lifegift, leaving 150 - 100 = 50.
            OpenShopAndBuy(150, "SilverKnightLifegift");
            Assert.True(Find("PurchaseConfirmation").activeSelf);
            Assert.Equal("100", Find("PurchasePrice").GetComponent<tk2dTextMesh>().text);
            Assert.Equal(ShopScene.CONFIRMATION_INPUT_LAYER, TopLayer());

            Tap("ConfirmPurchaseButton");
            // Right after DoPurchase, the item's effect is posted before the price is withdrawn.
            Assert.Equal(new[] { "Lifegift", "WithdrawSoftCurrency" }, posted.GetRange(posted.IndexOf("DoPurchase") + 1, 2));
            Assert.Equal(50, Shards());
            Assert.Same(ShopItemState.PURCHASED, State("SilverKnightLifegift"));
            Assert.False(Find("PurchaseConfirmation").activeSelf);
            Assert.Equal(ShopScene.SHOP_ABOVE_MASK_INPUT_LAYER, TopLayer());
        }

        [Fact]
        public void PurchasesAreRefusedWhenDeclinedOrUnaffordable() {
            OpenShopAndBuy(150, "SilverKnightLifegift");
            // Declining returns input to the shop layer without posting DoPurchase.
            Tap("DeclinePurchaseButton");
            Assert.Contains("DeclinedPurchase", posted);
            Assert.Equal(ShopScene.SHOP_ABOVE_MASK_INPUT_LAYER, TopLayer());

            // With 150 shards, Fireblast2 is unaffordable, so the tap opens the
            // not-enough-currency prompt instead of the confirmation.
            Tap("Fireblast2BuyButton");
            Assert.Equal("OpenNotEnoughSoftCurrency", posted[posted.Count - 1]);
            Assert.False(Find("PurchaseConfirmation").activeSelf);
            Assert.DoesNotContain("DoPurchase", posted);
            // Neither refusal touched the balance or the item, which is still UNLOCKED rather than
            // PURCHASED.
            Assert.Equal(150, Shards());
            Assert.Same(ShopItemState.UNLOCKED, State("SilverKnightLifegift"));
        }

        [Fact]
        public void ItemVisualsFollowTheirState() {
            // 600 shards are enough for Fireblast2, so the confirmation opens.
            OpenShopAndBuy(600, "Fireblast2");
            Assert.False(Find("Fireblast2Lock").activeSelf);
            // A locked item shows its lock and no buy button; the items hide while the confirmation is open.
            Assert.True(Find("Fireblast3Lock").activeSelf);
            Assert.False(Find("Fireblast3BuyButton").activeSelf);
            Assert.False(Find("ShopItems").activeSelf);
            Tap("ConfirmPurchaseButton");
            Assert.False(Find("Fireblast2BuyButton").activeSelf);
            Assert.True(Find("Fireblast2Bought").activeSelf);
            // The next level unlocks on screen right after the purchase.
            Assert.False(Find("Fireblast3Lock").activeSelf);
            // activeInHierarchy is checked because ShopItems was hidden during the confirmation;
            // it shows that the button is actually visible again.
            Assert.True(Find("Fireblast3BuyButton").activeInHierarchy);
        }

        [Fact]
        public void LevelUpSpellRaisesTheSpellsStatsAndNeverLowersThem() {
            NonConsumablePowerUpDataManager spells = Utils.GetComponent<NonConsumablePowerUpDataManager>("NonConsumablePowerUpDataManager");
            Assert.Equal(100, spells.GetIntProperty("Fireblast", "Damage"));
            // Level 3 is posted before level 2; damage goes from 100 to 200 and the later lower
            // level leaves it at 200.
            Post("LevelUpSpell", "Spell", "Fireblast", "Level", "3");
            Post("LevelUpSpell", "Spell", "Fireblast", "Level", "2");
            Assert.Equal(200, spells.GetIntProperty("Fireblast", "Damage"));
            Assert.Equal(0.5f, spells.GetFloatProperty("Chill", "AttackRatePenalty"));

            // A device whose culture writes a decimal comma reads the data's dot all the same.
            InCulture("de-DE", () => Assert.Equal(0.5f, spells.GetFloatProperty("Chill", "AttackRatePenalty")));
        }

        [Fact]
        public void SpellUpgradePanelShowsTheLevelsBought() {
            Deposit(200);
            Post("RequestOpenShop");
            Run(0.6f);
            Tap("FireblastIcon");
            Assert.Contains("OpenSpellUpgradePanel", posted);
            Assert.True(Find("SpellUpgradePanel").activeSelf);
            // Before any purchase, the level-2 marker uses the UpgradeOff sprite.
            Assert.Equal("UpgradeOff", Find("FireblastLevel2").GetComponent<tk2dSprite>().CurrentSprite.name);

            Tap("Fireblast2BuyButton");
            Tap("ConfirmPurchaseButton");
            // Buying Fireblast2 switches only its own marker; level 3 stays off.
            Assert.Equal("UpgradeOn", Find("FireblastLevel2").GetComponent<tk2dSprite>().CurrentSprite.name);
            Assert.Equal("UpgradeOff", Find("FireblastLevel3").GetComponent<tk2dSprite>().CurrentSprite.name);
        }

        [Fact]
        public void InAppStoreOpensRestoresTransactionsAndCloses() {
            bool restored = false;
            // The handler records the success flag that restoring transactions reports when the
            // store opens.
            Unibiller.onTransactionsRestored += success => restored = success;
            Post("OpenInAppPurchases");
            Assert.True(Find("InAppPurchasesView").activeSelf);
            Assert.Equal(ShopScene.IN_APP_INPUT_LAYER, TopLayer());
            Assert.True(restored);
            Post("CloseInAppPurchases");
            Assert.False(Find("InAppPurchasesView").activeSelf);
            Assert.Equal(TitleScene.TITLE_INPUT_LAYER, TopLayer());
        }

        [Fact]
        public void UnpaidInAppPurchaseEndsCancelledWithoutShards() {
            Post("OpenInAppPurchases");
            Tap("Shards100Button");
            // Without a paid purchase, the initiated purchase is followed directly by a
            // cancellation.
            Assert.Equal(new[] { "InAppPurchaseInitiated", "InAppPurchaseCancelled" }, posted.GetRange(posted.Count - 2, 2));
            Assert.True(Find("InAppFailView").activeSelf);
            Assert.Equal("Purchase Cancelled", Find("InAppFailedTitle").GetComponent<tk2dTextMesh>().text);
            Tap("InAppFailOkButton");
            Assert.False(Find("InAppFailView").activeSelf);
            Assert.Equal(ShopScene.IN_APP_INPUT_LAYER, TopLayer());
            Assert.DoesNotContain("DepositSoftCurrency", posted);
            // The start refuses what only a paid purchase, or a confirmed one, grants.
            Program.Run("post StandardInAppPurchaseSuccessful ProductId=Shards100 Receipt=r ResourceValue=5000 ItemDescription=x");
            Program.Run("post DoPurchase ShopItemId=Freeze");
            Assert.Equal(0, Shards());
        }

        [Fact]
        public void PaidInAppPurchaseIsConfirmedThenDepositsShardsAndIsHonoured() {
            string honoured = null;
            Find("InAppPurchaseConfirmation").GetComponent<InAppPurchaseConfirmation>().honoredSignal.AddListener(receipt => honoured = receipt);
            // With Paid set, the tap reaches the success view instead of the cancelled one.
            Unibiller.Paid = true;
            Post("OpenInAppPurchases");
            Tap("Shards100Button");
            Assert.True(Find("InAppSuccessView").activeSelf);
            Assert.Equal("100 Shards", Find("InAppDescription").GetComponent<tk2dTextMesh>().text);
            Assert.Equal("Shards100Icon", Find("InAppItemSprite").GetComponent<tk2dSprite>().CurrentSprite.name);
            // The shards are not deposited while the success view is shown; only tapping OK
            // deposits them.
            Assert.Equal(0, Shards());

            Tap("InAppSuccessOkButton");
            // Confirming deposits the 100 shards and passes a non-empty receipt to honoredSignal.
            Assert.Equal(100, Shards());
            Assert.False(string.IsNullOrEmpty(honoured));
            Assert.Contains("InAppPurchaseConfirmed", posted);
            Assert.Equal(ShopScene.IN_APP_INPUT_LAYER, TopLayer());
        }

        [Fact]
        public void InAppPricesAreShownWithoutDecimalsOnceBillingIsReady() {
            Assert.Contains("StandardPurchasingInitialized", posted);
            // Once billing has initialised, the price appears without decimals.
            Assert.Equal("$1", Find("Shards100Price").GetComponent<tk2dTextMesh>().text);
        }

        [Fact]
        public void ShardsAtTheThresholdAreFlaggedAsTamperedAfterTheWait() {
            // The second deposit brings the count to 99999 + 1 = 100000; nothing is flagged 299 s
            // later, but it is by 300.5 s.
            Deposit(99999);
            Run(301);
            Deposit(1);
            Run(299);
            Assert.DoesNotContain("PersistentDataTampered", posted);
            Run(1.5f);
            Assert.Contains("PersistentDataTampered", posted);
        }
    }

    public class UnitUpgradeTests : ShopWorld {
        public UnitUpgradeTests() : base(true) {
        }

        [Fact]
        public void BoughtUpgradesRaiseTheStatsOfDefendersCreatedAfterThemAndTheDetailsShown() {
            // Level 1 is set by console command before the level is loaded, so the map's empty
            // slots exist.
            Program.Run("post SetCurrentLevel LevelNumber=1");
            Post("RequestLoadLevel");
            Run(0.2f);
            EmptySlot[] slots = GameObject.Find("MapObjects").GetComponentsInChildren<EmptySlot>();
            BuildingPool buildings = Utils.GetComponent<BuildingPool>("BuildingPool");
            // One knight building is created before the upgrades and one after them.
            buildings.CreateBuilding("SilverKnightBuilding", slots[0]);
            OpenShopAndBuy(150, "SilverKnightLifegift");
            Tap("ConfirmPurchaseButton");
            // After Lifegift, 50 shards remain; 150 more are deposited to afford Empower.
            Deposit(150);
            Tap("SilverKnightEmpowerBuyButton");
            Tap("ConfirmPurchaseButton");
            buildings.CreateBuilding("SilverKnightBuilding", slots[1]);

            Defender[] defenders = GameObject.Find("UnitManager").GetComponentsInChildren<Defender>();
            // Defenders are expected in creation order: the two from the first building keep 150
            // HP and 6 damage, the two from the later one get 187 and 8.
            Assert.Equal(new[] { 150, 150, 187, 187 }, defenders.Select(d => d.GetComponent<Life>().MaxHp));
            Assert.Equal(new[] { 6, 6, 8, 8 }, defenders.Select(d => d.GetComponent<Unit>().GetDamage()));

            Post("OpenUnitInfo");
            // The knight's position is mapped to a screen point with the UI camera and tapped,
            // which opens its details.
            Vector3 knight = ScreensScene.ScreenPoint(ScreensScene.UI_CAMERA, GameObject.Find("SilverKnight1"));
            Program.Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", knight.x, knight.y));
            Assert.Equal("187", GameObject.Find("UnitInfo/View/Details/lifeLabel").GetComponent<tk2dTextMesh>().text);
        }
    }

    public class FeatureAvailabilityTests : World {
        [Fact]
        public void ReachingLevelTwoUnlocksTheFireMageOnceWithItsPrompt() {
            BuildingsTests.BuildScene();
            // A saved profile that has reached level 2.
            GameObject.Find("DatabaseBootstrap").GetComponent<DatabaseBootstrap>().Entries.SetValue(PlayerProfileProperty.MAX_LEVEL, "2");
            Run(1.5f);
            Post("RequestPlayGame");
            Run(1f);

            // Opening level select triggers the unlock: DoPurchase, then UnlockBuilding, then the
            // new-warrior prompt.
            Assert.Equal(new[] { "DoPurchase", "UnlockBuilding", "OpenNewWarrior" }, posted.GetRange(posted.IndexOf("LevelSelectOpened") + 1, 3));
            Assert.True(GameObject.Find("BuildingPool").GetComponent<BuildingAvailability>().IsAvailable("FireMageBuilding"));
            QuerySystem.Start("GetShopItemNode").AddParameter("ShopItemId", "M1Unlock");
            Assert.Same(ShopItemState.PURCHASED, QuerySystem.Complete<ShopItemNode>().State);
            // posted is cleared so that a second availability check can be shown to purchase
            // nothing again.
            posted.Clear();
            Post("RequestCheckAvailability");
            Assert.DoesNotContain("DoPurchase", posted);
        }
    }
}
