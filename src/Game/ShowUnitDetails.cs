/*
 * Behavior-tree test action that, on each tick it runs, looks up the UnitDetailsSelector on the
 * object named unitDetailGoName, calls ShowDetails and reports Success at once.
 */
using System;

using Game;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Action = BehaviorDesigner.Runtime.Tasks.Action;

namespace Game {
	[TaskCategory("Tester")]
	public class ShowUnitDetails : Action {
		public string unitDetailGoName;

		public override void OnAwake() {
			Assertion.AssertNotEmpty(unitDetailGoName);
		}

		public override TaskStatus OnUpdate() {
			UnitDetailsSelector udSelector = Utils.GetRequiredComponent<UnitDetailsSelector>(unitDetailGoName);
			udSelector.ShowDetails();
			return TaskStatus.Success;
		}
	}
}
