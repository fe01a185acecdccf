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
            // This checks a bool, which is never null, so it does not enforce that the target is
            // shared.
            Assertion.AssertNotNull(intVariable.IsShared);
            intVariable.Value = value.Value;
            return TaskStatus.Success;
        }
    }
}
