/*
 * Behavior tree action that asks the RequestPurchaseOnTouchRelease component on the actor game
 * object to request a purchase, succeeding in the same update.
 */
using Common;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Game
{
	[TaskCategory("Tester")]
	public class BdRequestPurchase : Action
	{
		public SharedGameObject actor;

		public override TaskStatus OnUpdate()
		{
			Assertion.AssertNotNull(this.actor.Value);
			var requestPurchaseButton = this.actor.Value.GetComponent<RequestPurchaseOnTouchRelease>();
			requestPurchaseButton.RequestPurchase();
			return TaskStatus.Success;
		}
	}
}
