/*
 * Behavior tree action that simulates a tap on the first RecoverButton found in the scene, then
 * succeeds.
 */
using Common;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Game
{
	[TaskCategory("Tester")]
	public class BdRecoverBuilding : Action
	{
		public override TaskStatus OnUpdate()
		{
			var recoverButton = Object.FindObjectOfType<RecoverButton>();
			Assertion.AssertNotNull(recoverButton);
			recoverButton.OnTap();
			return TaskStatus.Success;
		}
	}
}
