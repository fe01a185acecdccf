/*
 * StrangeIoC signal carrying one string; the web context runs CrawlerCreatedCommand for it.
 */
using strange.extensions.signal.impl;
namespace Game
{
    public class CrawlerCreatedSignal : Signal<string> { }
}
