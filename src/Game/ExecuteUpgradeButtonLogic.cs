/*
 * Behavior tree action that executes the UnitUpgradeButton on the given button logic transform and
 * succeeds after that single call.
 */
using Common;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

namespace Game
{
	[TaskCategory("Tester")]
	public class ExecuteUpgradeButtonLogic : Action
	{
		public SharedTransform buttonLogicTransform;

		public override TaskStatus OnUpdate()
		{
			Assertion.AssertNotNull(this.buttonLogicTransform.Value);
			var upgradeButton = this.buttonLogicTransform.Value.GetComponent<UnitUpgradeButton>();
			upgradeButton.Execute();
			return TaskStatus.Success;
		}
	}
}
