/*
 * Strange signal type that carries one string argument when dispatched.
 */
using strange.extensions.signal.impl;
namespace Game
{
    public class DecrementPlayerPropertySignal : Signal<string>
    {
    }
}
