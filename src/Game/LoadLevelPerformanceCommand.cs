/*
 * Loads each stored level's star count for player 0 into LevelPerformanceManager, passing false as
 * the third argument. num_stars is read as a string and parsed, so non-numeric text throws.
 */
using System;
namespace Game
{
	public class LoadLevelPerformanceCommand : DatabaseCommand
	{
		[Inject]
		public LevelPerformanceManager manager { get; set; }
		
		protected override void Execute (Velnotra.Connection conn)
		{
			Velnotra.QueryReader reader = conn.ExecuteQuery(
				"SELECT level, num_stars FROM level_performance WHERE player_id=0");
			while (reader.Read())
			{
				int numberOfStars = Int32.Parse(reader.GetString(1));
				this.manager.SetPerformance(reader.GetString(0), numberOfStars, false);
			}
		}
	}
}
