/*
 * Behavior tree action that looks up a BuildingSelector by the shared selector name, which must
 * not be empty, and asks it to try creating a building.
 */
using Common;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

namespace Game
{	
	[TaskCategory("Tester")]
	public class BdTryCreateBuilding : Action
	{
		public SharedString buildingSelectorName;

		public override TaskStatus OnUpdate()
		{
			Assertion.AssertNotEmpty(this.buildingSelectorName.Value);
			var selector = Utils.GetRequiredComponent<BuildingSelector>(this.buildingSelectorName.Value);
			selector.TryCreateBuilding();
			return TaskStatus.Success;
		}
	}
}
