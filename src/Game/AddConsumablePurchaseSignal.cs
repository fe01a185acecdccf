/*
 * StrangeIoC signal that dispatches one ConsumablePurchaseData to its listeners.
 */
using strange.extensions.signal.impl;
namespace Game {

    public class AddConsumablePurchaseSignal : Signal<ConsumablePurchaseData> { }
}
