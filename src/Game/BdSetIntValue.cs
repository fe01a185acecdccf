using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Game
{
    [TaskCategory("Int")]
    public class BdSetIntValue : global::BehaviorDesigner.Runtime.Tasks.Action
    {
        [BehaviorDesigner.Runtime.Tasks.Tooltip("The SharedInt where the value would be stored")]
        public SharedInt intVariable;
        public SharedInt value;

        public override TaskStatus OnUpdate()
        {
            // The target must be bound to a shared variable, otherwise the value would be lost when
            // the task ends.
            Assertion.Assert(intVariable.IsShared);
            intVariable.Value = value.Value;
            return TaskStatus.Success;
        }
    }
}
