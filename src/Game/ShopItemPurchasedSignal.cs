/*
 * Carries a ShopItemNode; the web context binds it as an injectable singleton.
 */
using strange.extensions.signal.impl;
namespace Game {

    public class ShopItemPurchasedSignal : Signal<ShopItemNode> { }
}
