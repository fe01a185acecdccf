/*
 * StrangeIoC signal carrying a dictionary from string keys to ShopItemNode values.
 */
using System.Collections.Generic;
using strange.extensions.signal.impl;
namespace Game
{
    public class CreateShopItemTreeIfMissingSignal : Signal<Dictionary<string, ShopItemNode>> { }
}
