/*
 * Behavior Designer action that writes the sum of two shared floats into a shared result and
 * succeeds on the same tick.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Game
{
    [TaskCategory("General.Float")]
    public class BdAddFloats : Action
    {
        public SharedFloat firstValue;
        public SharedFloat secondValue;
        public SharedFloat result;

        public override TaskStatus OnUpdate()
        {
            result.Value = firstValue.Value + secondValue.Value; 
            return TaskStatus.Success;
        }
    }
}
