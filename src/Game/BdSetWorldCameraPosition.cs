/*
 * Behavior tree action that builds a SetWorldCameraPosition notification carrying the suggested
 * position under the Position parameter, posts it and succeeds right after posting.
 */
using Common.Notification;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

namespace Game
{
	[TaskCategory("Tester")]
	public class BdSetWorldCameraPosition : Action
	{
		public SharedVector3 suggestedPosition;

		public override TaskStatus OnUpdate()
		{
			var notification = NotificationSystem.GetInstance().Start("SetWorldCameraPosition");
			notification.AddParameter("Position", this.suggestedPosition.Value);
			NotificationSystem.GetInstance().Post(notification);
			return TaskStatus.Success;
		}
	}
}
