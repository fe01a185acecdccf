/*
 * Builds the shop part of the boot scene. It creates five input layers, all modal except the main
 * shop layer, and the data managers that read their XML from Resources/Data. Each shop item is a
 * row whose lock, buy button, price and bought mark are shown and hidden by state actions and
 * state-change components, and whose buy button requests the purchase through that row's
 * controller. The Fireblast row carries an icon that opens the spell upgrade panel, whose pips
 * stand for the Fireblast2 to Fireblast4 items. The purchase confirmation and the in-app store are
 * tied to the rest by notification names and product ids that must match their listeners.
 */
using System.Collections.Generic;
using Game;
using UnityEngine;

namespace Example {
    /// <summary>
    /// The boot scene's shop: item data, the item tree, spell data, the shop screen with its items,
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
            // The main shop layer is kept for ShopScreen and is the only non-modal one here.
            InputLayer shopLayer = SceneBuilder.Add<InputLayer>(SceneBuilder.Child(SHOP_INPUT_LAYER, layers));
            foreach (string name in new[] { SHOP_ABOVE_MASK_INPUT_LAYER, CONFIRMATION_INPUT_LAYER, IN_APP_INPUT_LAYER, IN_APP_CONFIRMATION_INPUT_LAYER }) {
                SceneBuilder.Add<InputLayer>(SceneBuilder.Child(name, layers), "modal", true);
            }

            // The XML assets load by path under Resources/Data; a missing asset gives null, which
            // the component then receives.
            SceneBuilder.Add<ShopItemDataManager>(scene.Root("ShopItemDataManager"), "shopItemXml", Data("ShopItems"));
            SceneBuilder.Add<ShopItemTree>(scene.Root("ShopItemTree"), "xmlFile", Data("ShopItemTree"));
            SceneBuilder.Add<ShopManager>(scene.Root("ShopManager"));
            SceneBuilder.Add<NonConsumablePowerUpDataManager>(scene.Root("NonConsumablePowerUpDataManager"), "xmlFile", Data("Spells"));
            SceneBuilder.Add<SafetyChecker>(scene.Root("SafetyChecker"));

            GameObject shop = scene.Root("Shop");
            GameObject view = SceneBuilder.Child("ShopView", shop);
            // The items hide while the purchase confirmation is open, and show again (each checking its state) when it closes.
            GameObject items = SceneBuilder.Child("ShopItems", view);
            SceneBuilder.Add<ToggleActivateOnNotification>(shop, "target", items, "activateNotifications",
                new List<string> { "ConfirmPurchase", "DeclinedPurchase" }, "deactivateNotification", "RequestOpenPurchaseConfirmation",
                "deactivateNotifications", new List<string>());
            // Rows are 0.4 apart, from 1.6 at the top down to -1.2 for Freeze, the only
            // consumable.
            Item(items, "SilverKnightLifegift", 1.6f);
            Item(items, "SilverKnightEmpower", 1.2f);
            Item(items, "SilverKnightHaste", 0.8f);
            Item(items, "SilverKnightFinesse", 0.4f);
            // The Fireblast2 controller is kept for the spell icon and its upgrade opener.
            ShopItemController fireblast = Item(items, "Fireblast2", 0);
            Item(items, "Fireblast3", -0.4f);
            Item(items, "Fireblast4", -0.8f);
            Item(items, "Freeze", -1.2f, true);
            // The icon is a child of the Fireblast2 row, placed at world (-0.9, 0) on that row's
            // height, and uses the above-mask layer like the buy buttons.
            GameObject spellIcon = ScreensScene.Button("FireblastIcon", fireblast.gameObject, -0.9f, 0, SHOP_ABOVE_MASK_INPUT_LAYER);
            ScreensScene.Sprite(spellIcon, "FireblastIcon");
            SceneBuilder.Add<OpenSpellUpgradeOnTouchReleased>(spellIcon, "spellId", "Fireblast", "shopItemController", fireblast);
            // The black overlay sprite goes to ShopScreen together with the above-mask layer name.
            tk2dSprite overlay = SceneBuilder.Add<tk2dSprite>(SceneBuilder.Child("ShopOverlay", shop));
            overlay.color = Color.black;
            SceneBuilder.Add<ShopScreen>(shop, "view", view, "inputLayer", shopLayer,
                "aboveMaskInputLayerName", SHOP_ABOVE_MASK_INPUT_LAYER, "overlaySprite", overlay);

            GameObject popups = scene.Root("ShopPopups");
            SpellUpgradePanel(SceneBuilder.Child("SpellUpgradePanel", popups));
            PurchaseConfirmation(SceneBuilder.Child("PurchaseConfirmation", popups));
            InAppStore(scene);
        }

        /// <summary>
        /// A shop item: a lock shown while locked, a buy button shown once unlocked, the price and the buy button hidden
        /// once bought and a mark shown then (a consumable stays on sale).
        /// </summary>
        static ShopItemController Item(GameObject view, string itemId, float y, bool consumable = false) {
            GameObject item = ScreensScene.Place(SceneBuilder.Child(itemId + "Item", view), 0, y, 0);
            // The price is a text mesh on its own child so it can be hidden along with the buy
            // button.
            tk2dTextMesh price = SceneBuilder.Add<tk2dTextMesh>(SceneBuilder.Child(itemId + "Price", item));
            GameObject locked = SceneBuilder.Child(itemId + "Lock", item);
            ScreensScene.Sprite(locked, "Lock");
            GameObject bought = SceneBuilder.Child(itemId + "Bought", item);
            ScreensScene.Sprite(bought, "Bought");
            // The bought mark starts hidden; only non-consumables get the component that shows it
            // on PURCHASED.
            bought.SetActive(false);
            // Button takes world coordinates, so passing the row's y puts the buy button on that
            // row at x = 0.9; for Freeze that is (0.9, -1.2).
            GameObject buy = ScreensScene.Button(itemId + "BuyButton", item, 0.9f, y, SHOP_ABOVE_MASK_INPUT_LAYER);
            ScreensScene.Sprite(buy, "BuyButton");
            // In LOCKED the lock shows and the buy button hides; in UNLOCKED the buy button shows.
            ShopItemController controller = SceneBuilder.Add<ShopItemController>(item, "itemId", itemId, "priceLabel", price,
                "actions", new[] { StateAction("LOCKED", ShopItemStateAction.ShopItemAction.ACTIVATE, locked),
                    StateAction("LOCKED", ShopItemStateAction.ShopItemAction.DEACTIVATE, buy),
                    StateAction("UNLOCKED", ShopItemStateAction.ShopItemAction.ACTIVATE, buy) });
            // The lock is also hidden on the change to UNLOCKED.
            SceneBuilder.Add<HideOnItemStateChange>(item, "targets", new[] { locked }, "stateAsString", "UNLOCKED");
            // For a consumable such as Freeze none of the bought handling is added, so its price
            // and buy button stay and the mark never shows.
            if (!consumable) {
                SceneBuilder.Add<HideWhenBought>(item, "targets", new[] { buy, price.gameObject });
                SceneBuilder.Add<ShowOnItemStateChange>(item, "targets", new[] { bought }, "stateAsString", "PURCHASED");
            }
            // The buy button requests the purchase through this row's controller.
            SceneBuilder.Add<RequestPurchaseOnTouchRelease>(buy, "itemController", controller);
            return controller;
        }

        /// <summary>
        /// targets is a params array, so one call can name several objects.
        /// </summary>
        static ShopItemStateAction StateAction(string state, ShopItemStateAction.ShopItemAction action, params GameObject[] targets) {
            ShopItemStateAction stateAction = new ShopItemStateAction();
            EngineHost.SetField(stateAction, "stateToExecute", state);
            EngineHost.SetField(stateAction, "action", action);
            EngineHost.SetField(stateAction, "targets", targets);
            return stateAction;
        }

        /// <summary>The spell's upgrade pips, shown when its icon is touched, until the shop closes.</summary>
        static void SpellUpgradePanel(GameObject panel) {
            // Three pips named FireblastLevel2 to FireblastLevel4 at x = -0.5, 0 and 0.5 (i * 0.5
            // - 0.5) and y = -1, each starting on the UpgradeOff sprite.
            SpellLevelToggle[] toggles = new SpellLevelToggle[3];
            for (int i = 0; i < toggles.Length; ++i) {
                GameObject pip = ScreensScene.Place(SceneBuilder.Child("FireblastLevel" + (i + 2), panel), i * 0.5f - 0.5f, -1, 0);
                toggles[i] = SceneBuilder.Add<SpellLevelToggle>(pip, "sprite", ScreensScene.Sprite(pip, "UpgradeOff"));
            }
            // toggles[i] pairs with spellLevelShopIds[i], so the pip FireblastLevel2 stands for
            // the item Fireblast2; both arrays must keep the same length and order.
            SpellLevelView levelView = SceneBuilder.Add<SpellLevelView>(panel, "toggles", toggles,
                "spellLevelShopIds", new[] { "Fireblast2", "Fireblast3", "Fireblast4" });
            SceneBuilder.Add<SpellUpgradeShopItem>(panel, "rootShopItemId", "Fireblast2", "levelView", levelView);
            // Hidden by default; OpenSpellUpgradePanel shows it and RequestCloseShop hides it.
            SceneBuilder.Add<ToggleActivateOnNotification>(panel, "activateNotification", "OpenSpellUpgradePanel",
                "activateNotifications", new List<string>(), "deactivateNotification", "RequestCloseShop",
                "deactivateNotifications", new List<string>(), "activatedByDefault", false);
        }

        static void PurchaseConfirmation(GameObject confirmation) {
            // The confirmation works on the modal confirmation layer and is given its own
            // description and price labels.
            SceneBuilder.Add<PurchaseConfirmation>(confirmation, "inputLayerName", CONFIRMATION_INPUT_LAYER,
                "descriptionLabel", SceneBuilder.Add<tk2dTextMesh>(SceneBuilder.Child("PurchaseDescription", confirmation)),
                "priceLabel", SceneBuilder.Add<tk2dTextMesh>(SceneBuilder.Child("PurchasePrice", confirmation)));
            // Confirm on the right at x = 0.8 posts RequestConfirmPurchase; decline on the left at
            // x = -0.8 posts RequestClosePurchaseConfirmation.
            GameObject confirm = ScreensScene.Button("ConfirmPurchaseButton", confirmation, 0.8f, -1, CONFIRMATION_INPUT_LAYER);
            SceneBuilder.Add<PostNotificationOnTouchReleasedInside>(confirm, "notificationToPost", "RequestConfirmPurchase");
            GameObject decline = ScreensScene.Button("DeclinePurchaseButton", confirmation, -0.8f, -1, CONFIRMATION_INPUT_LAYER);
            SceneBuilder.Add<PostNotificationOnTouchReleasedInside>(decline, "notificationToPost", "RequestClosePurchaseConfirmation");
        }

        static void InAppStore(SceneBuilder scene) {
            // The two products give 100 and 500 soft currency; only Shards100 gets a store button,
            // a price setter and an icon mapping here.
            InAppItem[] products = { new InAppItem(), new InAppItem() };
            EngineHost.SetField(products[0], "productId", "Shards100");
            EngineHost.SetField(products[0], "softCurrencyValue", 100);
            EngineHost.SetField(products[1], "productId", "Shards500");
            EngineHost.SetField(products[1], "softCurrencyValue", 500);
            SceneBuilder.Add<UnibillController>(scene.Root("UnibillController"), "products", products);

            GameObject store = scene.Root("InAppPurchases");
            GameObject view = SceneBuilder.Child("InAppPurchasesView", store);
            GameObject shards = ScreensScene.Button("Shards100Button", view, 0, 1, IN_APP_INPUT_LAYER);
            // Its itemSpriteId "Shards100Icon" is the same sprite id the confirmation's mapping
            // gives this product.
            SceneBuilder.Add<InitiatePurchaseOnBoundedTouch>(shards, "productId", "Shards100", "itemSpriteId", "Shards100Icon");
            tk2dTextMesh price = SceneBuilder.Add<tk2dTextMesh>(SceneBuilder.Child("Shards100Price", shards));
            // The price setter targets the text mesh it sits on and is handed to
            // UnibillItemsController below.
            tk2dUnibillPriceSetter priceSetter = SceneBuilder.Add<tk2dUnibillPriceSetter>(price.gameObject, "productId", "Shards100", "tk2dText", price);
            SceneBuilder.Add<InAppPurchaseController>(store, "view", view, "inputLayerName", IN_APP_INPUT_LAYER);
            SceneBuilder.Add<UnibillItemsController>(store, "priceSetters", new[] { priceSetter });

            GameObject confirmation = scene.Root("InAppPurchaseConfirmation");
            GameObject success = SceneBuilder.Child("InAppSuccessView", confirmation);
            // The success and fail views each get an OK button at (0, -1) on the modal
            // confirmation layer, posting different close notifications.
            GameObject ok = ScreensScene.Button("InAppSuccessOkButton", success, 0, -1, IN_APP_CONFIRMATION_INPUT_LAYER);
            SceneBuilder.Add<PostNotificationOnTouchReleasedInside>(ok, "notificationToPost", "CloseInAppPurchaseConfirmation");
            GameObject fail = SceneBuilder.Child("InAppFailView", confirmation);
            GameObject failOk = ScreensScene.Button("InAppFailOkButton", fail, 0, -1, IN_APP_CONFIRMATION_INPUT_LAYER);
            SceneBuilder.Add<PostNotificationOnTouchReleasedInside>(failOk, "notificationToPost", "CloseFailedInAppPurchase");
            ProductSpriteMapping mapping = new ProductSpriteMapping();
            EngineHost.SetField(mapping, "productId", "Shards100");
            EngineHost.SetField(mapping, "spriteId", "Shards100Icon");
            // The processing view and the cover are empty children, and the confirmation gets a
            // camera of its own.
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
            // Loads from the Resources path "Data/" plus the name, e.g. "Data/Spells".
            return (TextAsset)Resources.Load("Data/" + name, typeof(TextAsset));
        }
    }
}
