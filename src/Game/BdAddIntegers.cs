/*
 * Behavior Designer action that stores the sum of two shared integers in its result, asserting
 * first that the result is bound to a shared variable.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Game
{
    [TaskCategory("Int")]
    public class BdAddIntegers : Action
    {
        public SharedInt firstInt;
        public SharedInt secondInt;
        public SharedInt result;

        public override TaskStatus OnUpdate()
        {
            Assertion.Assert(result.IsShared);
            result.Value = firstInt.Value + secondInt.Value;

            return TaskStatus.Success;
        }
    }
}
