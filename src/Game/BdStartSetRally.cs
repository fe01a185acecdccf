/*
 * Behavior tree action that starts rally setting on the first RallySetter found in the scene, then
 * succeeds.
 */
using Common;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Game
{
	[TaskCategory("Tester")]
	public class BdStartSetRally : Action
	{
		public override TaskStatus OnUpdate()
		{
			var rallySetter = Object.FindObjectOfType<RallySetter>();
			Assertion.AssertNotNull(rallySetter);
			rallySetter.StartSetRally();
			return TaskStatus.Success;
		}
	}
}
