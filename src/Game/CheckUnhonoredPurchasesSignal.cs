/*
 * Parameterless StrangeIoC signal; dispatching it simply notifies its listeners.
 */
using strange.extensions.signal.impl;
namespace Game {

    public class CheckUnhonoredPurchasesSignal : Signal { }
}
