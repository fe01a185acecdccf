/*
 * Behavior tree action that toggles the time scale through a TimeScaler fetched with
 * "TimeScaleButton" on first use and cached afterwards.
 */
using Common;
using BehaviorDesigner.Runtime.Tasks;

namespace Game
{
	[TaskCategory("Tester")]
	public class BdToggleTimeScale : Action
	{
		private TimeScaler scaler;

		public override TaskStatus OnUpdate()
		{
			if (this.scaler == null)
			{
				this.scaler = Utils.GetComponent<TimeScaler>("TimeScaleButton");
			}

			this.scaler.ToggleTimeScale();
			return TaskStatus.Success;
		}
	}
}
