/*
 * Carries only a ResultWrapper<bool> that a handler can set for the dispatcher.
 */
using strange.extensions.signal.impl;
namespace Game {

    public class HasConsumablePurchaseSignal : Signal<ResultWrapper<bool>> { }
}
