/*
 * Parameterless signal that the web context binds to NullCommand.
 */
using strange.extensions.signal.impl;
namespace Game {

    public class LoadDiscoveredCrawlersSignal : Signal { }
}
