/*
 * Parameterless signal that the web context also binds to NullCommand.
 */
using strange.extensions.signal.impl;
namespace Game {

    public class SaveDiscoveredCrawlersSignal : Signal { }
}
