/*
 * Connects the view's signals to injected StrangeIoC signals. A created crawler's unit id is
 * forwarded to crawlerCreatedSignal, and save and load requests dispatch their parameterless
 * signals. What happens next depends on whatever is bound to those signals.
 */
using strange.extensions.mediation.impl;

namespace Game
{
	public class CrawlerDiscoveryManagerMediator : Mediator
	{
		[Inject]
		public CrawlerDiscoveryManagerView view
		{
			get;
			set;
		}

		[Inject]
		public CrawlerCreatedSignal crawlerCreatedSignal
		{
			get;
			set;
		}

		[Inject]
		public SaveDiscoveredCrawlersSignal saveSignal
		{
			get;
			set;
		}

		[Inject]
		public LoadDiscoveredCrawlersSignal loadSignal
		{
			get;
			set;
		}

		public override void OnRegister()
		{
			this.view.crawlerCreated.AddListener(delegate(string unitId)
			{
				this.crawlerCreatedSignal.Dispatch(unitId);
			});
			this.view.saveDiscovery.AddListener(delegate
			{
				this.saveSignal.Dispatch();
			});
			this.view.loadDiscovery.AddListener(delegate
			{
				this.loadSignal.Dispatch();
			});
		}
	}
}
