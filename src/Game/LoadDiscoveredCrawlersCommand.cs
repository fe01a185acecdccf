/*
 * Replays each discovered crawler unit id saved for player 0 into ICrawlerDiscovery.Process, the
 * same call made when a crawler is created.
 */
namespace Game
{
	public class LoadDiscoveredCrawlersCommand : DatabaseCommand
	{
		public LoadDiscoveredCrawlersCommand ()
		{
		}
		
		[Inject]
		public ICrawlerDiscovery crawlerDiscovery { set; get; }
		
		protected override void Execute (Velnotra.Connection conn)
		{
			string sql = "SELECT unit_id FROM discovered_crawler WHERE player_id=0";			
			Velnotra.QueryReader reader = conn.ExecuteQuery(sql);
			while (reader.Read())
			{
				this.crawlerDiscovery.Process(reader.GetString(0));
			}
		}
	}
}
