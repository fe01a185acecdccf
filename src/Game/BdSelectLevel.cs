/*
 * Behavior tree action that selects the given level number, which must be positive, through a
 * LevelSelectManager fetched with "LevelSelect" on first use and cached afterwards.
 */
using Common;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

namespace Game
{
	[TaskCategory("Tester")]
	public class BdSelectLevel : Action
	{
		public SharedInt levelNumber;
		
		private LevelSelectManager manager;

		public override TaskStatus OnUpdate()
		{
			Assertion.Assert(this.levelNumber.Value > 0);
			
			if (this.manager == null)
			{
				this.manager = Utils.GetRequiredComponent<LevelSelectManager>("LevelSelect");
			}
			
			this.manager.SelectLevel(this.levelNumber.Value);
			return TaskStatus.Success;
		}
	}
}
