/*
 * Carries a ShopItemNode; the web context runs DummyLoadShopItemStateCommand for it.
 */
using strange.extensions.signal.impl;
namespace Game {

    public class LoadShopItemStateSignal : Signal<ShopItemNode> { }
}
