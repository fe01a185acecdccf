/*
 * Holds one level's id and the best remaining life recorded for it.
 */
namespace Game
{
	public class LevelProgressData
	{
		private readonly string levelId;
		private bool completed;
		private int bestLife;

		public LevelProgressData(string levelId)
		{
			this.levelId = levelId;
			completed = false;
			bestLife = 0;
		}

		public void MarkAsCompleted()
		{
			completed = true;
		}

		public void UpdateBestLife(int remainingLife)
		{
			// Only a strictly higher value replaces the record, so a best of 3 stays 3 after an
			// update with 2.
			if (remainingLife > bestLife) {
				bestLife = remainingLife;
			}
		}

		public string LevelId {
			get {
				return levelId;
			}
		}

		public int BestLife {
			get {
				return bestLife;
			}
		}
	}
}
