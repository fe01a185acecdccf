/*
 * StrangeIoC signal that dispatches a single string argument to its listeners.
 */
using strange.extensions.signal.impl;
namespace Game {

    public class HonorConsumablePurchaseSignal : Signal<string> { }
}
