/*
 * Carries a string plus a ResultWrapper<string> for the handler's answer.
 */
using strange.extensions.signal.impl;
namespace Game {

    public class GetLastUnlockedChildItemSignal : Signal<string, ResultWrapper<string>> { }
}
