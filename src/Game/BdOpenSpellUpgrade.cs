/*
 * Behavior tree action in the Tester category that opens the spell upgrade through the actor's
 * OpenSpellUpgradeOnTouchReleased component and succeeds in the same update.
 */
using Common;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

namespace Game
{
	[TaskCategory("Tester")]
	public class BdOpenSpellUpgrade : Action
	{
		public SharedTransform actor;

		public override TaskStatus OnUpdate()
		{
			Assertion.AssertNotNull(this.actor.Value);
			var spellUpgrader = this.actor.Value.GetComponent<OpenSpellUpgradeOnTouchReleased>();
			Assertion.AssertNotNull(spellUpgrader);
			spellUpgrader.OpenSpellUpgrade();
			return TaskStatus.Success;
		}
	}
}
