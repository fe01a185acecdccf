/*
 * Behavior tree action that calls TryUpgrade on the first UpgradeButton found in the scene, then
 * reports success.
 */
using Common;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Game
{
	[TaskCategory("Tester")]
	public class BdTryUpgrade : Action
	{
		public override TaskStatus OnUpdate()
		{
			var upgradeButton = Object.FindObjectOfType<UpgradeButton>();
			Assertion.AssertNotNull(upgradeButton);
			upgradeButton.TryUpgrade();
			return TaskStatus.Success;
		}
	}
}
