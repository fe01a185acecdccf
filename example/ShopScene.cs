using Game;
using UnityEngine;

namespace Example {
    /// <summary>
    /// The boot scene's shop: item data, the item tree, spell data and unit upgrades, the shop screen with its items,
    /// purchase confirmation and spell upgrade panel, the in-app store screen with its confirmation, and the
    /// soft-currency safety check.
    /// </summary>
    public static class ShopScene {
        public const string SHOP_INPUT_LAYER = "ShopInputLayer";
        public const string SHOP_ABOVE_MASK_INPUT_LAYER = "ShopAboveMaskInputLayer";
        public const string CONFIRMATION_INPUT_LAYER = "PurchaseConfirmationInputLayer";
        public const string IN_APP_INPUT_LAYER = "InAppPurchaseInputLayer";
        public const string IN_APP_CONFIRMATION_INPUT_LAYER = "InAppPurchaseConfirmationInputLayer";

        public static void Build(SceneBuilder scene) {
            GameObject layers = scene.Root("ShopInputLayers");
            InputLayer shopLayer = SceneBuilder.Add<InputLayer>(SceneBuilder.Child(SHOP_INPUT_LAYER, layers));
            foreach (string name in new[] { SHOP_ABOVE_MASK_INPUT_LAYER, CONFIRMATION_INPUT_LAYER, IN_APP_INPUT_LAYER, IN_APP_CONFIRMATION_INPUT_LAYER }) {
                SceneBuilder.Add<InputLayer>(SceneBuilder.Child(name, layers), "modal", true);
            }

            SceneBuilder.Add<ShopItemDataManager>(scene.Root("ShopItemDataManager"), "shopItemXml", Data("ShopItems"));
            SceneBuilder.Add<ShopItemTree>(scene.Root("ShopItemTree"), "xmlFile", Data("ShopItemTree"));
            SceneBuilder.Add<ShopManager>(scene.Root("ShopManager"));
            SceneBuilder.Add<NonConsumablePowerUpDataManager>(scene.Root("NonConsumablePowerUpDataManager"), "xmlFile", Data("Spells"));
            SceneBuilder.Add<UnitUpgradesManager>(scene.Root("UnitUpgradesManager"));
            SceneBuilder.Add<SafetyChecker>(scene.Root("SafetyChecker"));

            GameObject shop = scene.Root("Shop");
            GameObject view = SceneBuilder.Child("ShopView", shop);
            Item(view, "SilverKnightLifegift", 1);
            ShopItemController fireblast = Item(view, "Fireblast2", 0);
            Item(view, "Fireblast3", -1);
            tk2dSprite overlay = SceneBuilder.Add<tk2dSprite>(SceneBuilder.Child("ShopOverlay", shop));
            overlay.color = Color.black;
            SceneBuilder.Add<ShopScreen>(shop, "view", view, "inputLayer", shopLayer,
                "aboveMaskInputLayerName", SHOP_ABOVE_MASK_INPUT_LAYER, "overlaySprite", overlay);

            GameObject popups = scene.Root("ShopPopups");
            PurchaseConfirmation(SceneBuilder.Child("PurchaseConfirmation", popups));
            InAppStore(scene);
        }

        /// <summary>
        /// A shop item: a lock shown while locked, a price and a buy button hidden once bought, a mark shown then.
        /// </summary>
        static ShopItemController Item(GameObject view, string itemId, float y) {
            GameObject item = SceneBuilder.Child(itemId + "Item", view);
            tk2dTextMesh price = SceneBuilder.Add<tk2dTextMesh>(SceneBuilder.Child(itemId + "Price", item));
            GameObject locked = SceneBuilder.Child(itemId + "Lock", item);
            SceneBuilder.Add<tk2dSprite>(locked).SetSprite("Lock");
            GameObject bought = SceneBuilder.Child(itemId + "Bought", item);
            SceneBuilder.Add<tk2dSprite>(bought).SetSprite("Bought");
            bought.SetActive(false);
            ShopItemController controller = SceneBuilder.Add<ShopItemController>(item, "itemId", itemId, "priceLabel", price,
                "actions", new[] { StateAction("LOCKED", ShopItemStateAction.ShopItemAction.ACTIVATE, locked) });
            SceneBuilder.Add<HideOnItemStateChange>(item, "targets", new[] { locked }, "stateAsString", "UNLOCKED");
            SceneBuilder.Add<HideWhenBought>(item, "targets", new[] { price.gameObject });
            SceneBuilder.Add<ShowOnItemStateChange>(item, "targets", new[] { bought }, "stateAsString", "PURCHASED");
            return controller;
        }

        static ShopItemStateAction StateAction(string state, ShopItemStateAction.ShopItemAction action, params GameObject[] targets) {
            ShopItemStateAction stateAction = new ShopItemStateAction();
            EngineHost.SetField(stateAction, "stateToExecute", state);
            EngineHost.SetField(stateAction, "action", action);
            EngineHost.SetField(stateAction, "targets", targets);
            return stateAction;
        }

        static void PurchaseConfirmation(GameObject confirmation) {
            SceneBuilder.Add<PurchaseConfirmation>(confirmation, "inputLayerName", CONFIRMATION_INPUT_LAYER,
                "descriptionLabel", SceneBuilder.Add<tk2dTextMesh>(SceneBuilder.Child("PurchaseDescription", confirmation)),
                "priceLabel", SceneBuilder.Add<tk2dTextMesh>(SceneBuilder.Child("PurchasePrice", confirmation)));
        }

        static void InAppStore(SceneBuilder scene) {
            InAppItem[] products = { new InAppItem(), new InAppItem() };
            EngineHost.SetField(products[0], "productId", "Shards100");
            EngineHost.SetField(products[0], "softCurrencyValue", 100);
            EngineHost.SetField(products[1], "productId", "Shards500");
            EngineHost.SetField(products[1], "softCurrencyValue", 500);
            SceneBuilder.Add<UnibillController>(scene.Root("UnibillController"), "products", products);

            GameObject store = scene.Root("InAppPurchases");
            GameObject view = SceneBuilder.Child("InAppPurchasesView", store);
            GameObject shards = SceneBuilder.Child("Shards100Button", view);
            tk2dTextMesh price = SceneBuilder.Add<tk2dTextMesh>(SceneBuilder.Child("Shards100Price", shards));
            tk2dUnibillPriceSetter priceSetter = SceneBuilder.Add<tk2dUnibillPriceSetter>(price.gameObject, "productId", "Shards100", "tk2dText", price);
            SceneBuilder.Add<InAppPurchaseController>(store, "view", view, "inputLayerName", IN_APP_INPUT_LAYER);
            SceneBuilder.Add<UnibillItemsController>(store, "priceSetters", new[] { priceSetter });

            GameObject confirmation = scene.Root("InAppPurchaseConfirmation");
            GameObject success = SceneBuilder.Child("InAppSuccessView", confirmation);
            GameObject fail = SceneBuilder.Child("InAppFailView", confirmation);
            ProductSpriteMapping mapping = new ProductSpriteMapping();
            EngineHost.SetField(mapping, "productId", "Shards100");
            EngineHost.SetField(mapping, "spriteId", "Shards100Icon");
            SceneBuilder.Add<InAppPurchaseConfirmation>(confirmation, "sucessView", success,
                "processingView", SceneBuilder.Child("InAppProcessingView", confirmation), "failView", fail,
                "inputLayerName", IN_APP_CONFIRMATION_INPUT_LAYER,
                "camera", SceneBuilder.Add<Camera>(SceneBuilder.Child("InAppPurchaseCamera", confirmation)),
                "descriptionLabel", SceneBuilder.Add<tk2dTextMesh>(SceneBuilder.Child("InAppDescription", success)),
                "failedTitle", SceneBuilder.Add<tk2dTextMesh>(SceneBuilder.Child("InAppFailedTitle", fail)),
                "itemSprite", SceneBuilder.Add<tk2dSprite>(SceneBuilder.Child("InAppItemSprite", success)),
                "cover", SceneBuilder.Child("InAppCover", confirmation), "productSpriteMappingList", new[] { mapping });
        }

        static TextAsset Data(string name) {
            return (TextAsset)Resources.Load("Data/" + name, typeof(TextAsset));
        }
    }
}
