using strange.extensions.command.impl;

namespace Game
{
	/// <summary>
	/// Crawler created command.
	/// This command is triggered when a Crawler is created by the Hatcher.
	/// The Unit Id of the crawler is provided as an parameter
	/// </summary>
	public class CrawlerCreatedCommand : Command
	{
		/// <summary>
		/// The unit id is injected from the signal's payload.
		/// </summary>
		[Inject]
		public string unitId { get; set; }

		[Inject]
		public ICrawlerDiscovery crawlerDiscovery { get; set; }
		
		public override void Execute ()
		{
			this.crawlerDiscovery.Process(this.unitId);				
		}
	}
}
