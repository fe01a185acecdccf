/*
 * Parameterless StrangeIoC signal; the web context binds it to NullCommand.
 */
using strange.extensions.signal.impl;
namespace Game {

    public class ClearPurchasesSignal : Signal { }
}
