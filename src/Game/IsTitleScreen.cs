/*
 * Behavior-tree condition that finds the ScreenStateManager once in OnAwake, then returns Running
 * each tick until that manager's FSM reaches Title, and Success after.
 */
using BehaviorDesigner.Runtime.Tasks;
using Conditional = BehaviorDesigner.Runtime.Tasks.Conditional;

namespace Game {
	public class IsTitleScreen : Conditional {
		private ScreenStateManager screenStateManager;

		public override void OnAwake() {
			screenStateManager = Utils.GetRequiredComponent<ScreenStateManager>("ScreenStateManager");
		}
		
		public override TaskStatus OnUpdate() {
			return screenStateManager.IsTitle() ? TaskStatus.Success : TaskStatus.Running;
		}
	}
}
