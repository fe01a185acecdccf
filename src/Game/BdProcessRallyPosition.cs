/*
 * Behavior tree action that passes the shared raw rally position to the first RallySetListener
 * found in the scene, then reports success in one update.
 */
using Common;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Game
{
	[TaskCategory("Tester")]
	public class BdProcessRallyPosition : Action
	{
		public SharedVector3 rawRallyPosition;

		public override TaskStatus OnUpdate()
		{
			var rallySetListener = Object.FindObjectOfType<RallySetListener>();
			Assertion.AssertNotNull(rallySetListener);
			rallySetListener.ProcessRallyPosition(this.rawRallyPosition.Value);
			return TaskStatus.Success;
		}
	}
}
