using Common.Notification;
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

        /// <summary>A child of a scene root, found even while it is inactive.</summary>
        static GameObject Find(string root, string child) {
            return GameObject.Find(root).transform.Find(child).gameObject;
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
    }
}
