using Common.Notification;
using Common.Query;
using Example;
using Game;
using Game.Input;
using UnityEngine;
using Xunit;

namespace Tests {
    public class ShopTests : World {
        public ShopTests() {
            SceneBuilder scene = new SceneBuilder();
            TitleScene.Build(scene);
            ShopScene.Build(scene);
            scene.Load();
            // The title screen has opened (and popped its lock layer) before the shop is used.
            Run(0.6f);
        }

        static void Post(string id, params object[] parameters) {
            NotificationInstance notification = NotificationSystem.GetInstance().Start(id);
            for (int i = 0; i < parameters.Length; i += 2) {
                notification.AddParameter((string)parameters[i], parameters[i + 1]);
            }
            NotificationSystem.GetInstance().Post(notification);
        }

        /// <summary>An object under a scene root, found even while it is inactive.</summary>
        static GameObject Find(string root, string child) {
            return System.Array.Find(GameObject.Find(root).GetComponentsInChildren<Transform>(true), t => t.name == child).gameObject;
        }

        static string TopLayer() {
            return InputLayerSystem.GetInstance().TopLayer();
        }

        [Fact]
        public void ShopOpensAndClosesThroughItsFades() {
            Post("RequestOpenShop");
            Run(0.2f);
            Assert.Equal("LockInputLayer", TopLayer());
            Run(0.4f);
            Assert.True(Find("Shop", "ShopView").activeSelf);
            Assert.Equal(ShopScene.SHOP_ABOVE_MASK_INPUT_LAYER, TopLayer());
            Assert.Contains("ShopOpened", posted);

            Post("RequestCloseShop");
            Run(0.6f);
            Assert.False(Find("Shop", "ShopView").activeSelf);
            Assert.Equal(TitleScene.TITLE_INPUT_LAYER, TopLayer());
            Assert.Equal("ShopClosed", posted[posted.Count - 1]);
        }

        [Fact]
        public void LevelUpSpellRaisesTheSpellsStatsAndNeverLowersThem() {
            NonConsumablePowerUpDataManager spells = Utils.GetComponent<NonConsumablePowerUpDataManager>("NonConsumablePowerUpDataManager");
            Assert.Equal(100, spells.GetIntProperty("Fireblast", "Damage"));
            Post("LevelUpSpell", "Spell", "Fireblast", "Level", "3");
            Post("LevelUpSpell", "Spell", "Fireblast", "Level", "2");
            Assert.Equal(200, spells.GetIntProperty("Fireblast", "Damage"));
            Assert.Equal(0.5f, spells.GetFloatProperty("Chill", "AttackRatePenalty"));
        }

        [Fact]
        public void InAppStoreOpensRestoresTransactionsAndCloses() {
            bool restored = false;
            Unibiller.onTransactionsRestored += success => restored = success;
            Post("OpenInAppPurchases");
            Assert.True(Find("InAppPurchases", "InAppPurchasesView").activeSelf);
            Assert.Equal(ShopScene.IN_APP_INPUT_LAYER, TopLayer());
            Assert.True(restored);
            Post("CloseInAppPurchases");
            Assert.False(Find("InAppPurchases", "InAppPurchasesView").activeSelf);
            Assert.Equal(TitleScene.TITLE_INPUT_LAYER, TopLayer());
        }
    
        [Fact]
        public void InAppPricesAreShownWithoutDecimalsOnceBillingIsReady() {
            Assert.Contains("StandardPurchasingInitialized", posted);
            Assert.Equal("$1", Find("InAppPurchases", "InAppPurchasesView").GetComponentsInChildren<tk2dTextMesh>(true)[0].text);
        }
    
        static ShopItemState State(string itemId) {
            QuerySystem.Start("GetShopItemNode").AddParameter("ShopItemId", itemId);
            return QuerySystem.Complete<ShopItemNode>().State;
        }

        static int Shards() {
            return QuerySystem.Query<int>("GetSoftCurrencyCount");
        }

        /// <summary>Deposits shards, opens the shop, and asks to buy the item as its buy button would.</summary>
        void OpenShopAndBuy(int shards, string itemId) {
            Post("DepositSoftCurrency", "ResourceValue", shards, "ActorDescription", "Test");
            Post("RequestOpenShop");
            Run(0.6f);
            Buy(itemId);
        }

        static void Buy(string itemId) {
            Post("RequestPurchase", "ShopItemController", Find("Shop", itemId + "Item").GetComponent<ShopItemController>());
        }

        [Fact]
        public void BuyingAnAffordableItemPostsItsEffectAndWithdrawsItsPrice() {
            OpenShopAndBuy(150, "SilverKnightLifegift");
            Assert.True(Find("ShopPopups", "PurchaseDescription").activeInHierarchy);
            Assert.Equal("100", Find("ShopPopups", "PurchasePrice").GetComponent<tk2dTextMesh>().text);
            Assert.Equal(ShopScene.CONFIRMATION_INPUT_LAYER, TopLayer());

            Post("RequestConfirmPurchase");
            Assert.Equal(new[] { "Lifegift", "WithdrawSoftCurrency" }, posted.GetRange(posted.IndexOf("DoPurchase") + 1, 2));
            Assert.Equal(50, Shards());
            Assert.Same(ShopItemState.PURCHASED, State("SilverKnightLifegift"));
            Assert.False(Find("ShopPopups", "PurchaseDescription").activeInHierarchy);
            Assert.Equal(ShopScene.SHOP_ABOVE_MASK_INPUT_LAYER, TopLayer());
        }
    
        [Fact]
        public void PurchasesAreRefusedWhenDeclinedOrUnaffordable() {
            OpenShopAndBuy(150, "SilverKnightLifegift");
            Post("RequestClosePurchaseConfirmation");
            Assert.Contains("DeclinedPurchase", posted);
            Assert.Equal(ShopScene.SHOP_ABOVE_MASK_INPUT_LAYER, TopLayer());

            Buy("Fireblast2");
            Assert.Equal("OpenNotEnoughSoftCurrency", posted[posted.Count - 1]);
            Assert.False(Find("ShopPopups", "PurchaseConfirmation").activeSelf);
            Assert.DoesNotContain("DoPurchase", posted);
            Assert.Equal(150, Shards());
            Assert.Same(ShopItemState.UNLOCKED, State("SilverKnightLifegift"));
        }

        [Fact]
        public void ItemVisualsFollowTheirState() {
            OpenShopAndBuy(600, "Fireblast2");
            Assert.False(Find("Shop", "Fireblast2Lock").activeSelf);
            Assert.True(Find("Shop", "Fireblast3Lock").activeSelf);
            Post("RequestConfirmPurchase");
            Assert.False(Find("Shop", "Fireblast2Price").activeSelf);
            Assert.True(Find("Shop", "Fireblast2Bought").activeSelf);

            // The next level was unlocked while its controller listened to nothing; reopening the shop shows it.
            Post("RequestCloseShop");
            Run(0.6f);
            Post("RequestOpenShop");
            Run(0.6f);
            Assert.False(Find("Shop", "Fireblast3Lock").activeSelf);
        }

        [Fact]
        public void ShardsAtTheThresholdAreFlaggedAsTamperedAfterTheWait() {
            Post("DepositSoftCurrency", "ResourceValue", 99999, "ActorDescription", "Test");
            Run(301);
            Post("DepositSoftCurrency", "ResourceValue", 1, "ActorDescription", "Test");
            Run(299);
            Assert.DoesNotContain("PersistentDataTampered", posted);
            Run(1.5f);
            Assert.Contains("PersistentDataTampered", posted);
        }
    }
}
