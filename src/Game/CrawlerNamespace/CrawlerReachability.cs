/*
 * Single shared A* reachability rule for crawlers: any path tile counts as walkable unless its
 * description equals the defender path's tiled value.
 */
using Game.Path;
using JalnoRix.AStar;

namespace Game.CrawlerNamespace
{
	public class CrawlerReachability : Reachability<PathTile>
	{
		private static Reachability<PathTile> ONLY_INSTACE = new CrawlerReachability();

		private CrawlerReachability()
		{
		}

		public static Reachability<PathTile> GetInstance()
		{
			return CrawlerReachability.ONLY_INSTACE;
		}

		public bool IsReachable(PathTile position)
		{
			return position.PathDescription != PathDescription.DEFENDER_PATH.TiledValue;
		}
	}
}
