/*
 * Behavior tree conditional that compares two shared integers on each update, succeeding when the
 * first is at least the second and failing otherwise.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Game {
    [TaskCategory("Relational Logic")]
    public class BdGreaterThanOrEqual : Conditional {
        public SharedInt firstValue;
        public SharedInt secondValue;

        public override TaskStatus OnUpdate () {
            if (this.firstValue.Value >= this.secondValue.Value) {
                return TaskStatus.Success;
            } else {
                return TaskStatus.Failure;
            }
        }
    }
}
