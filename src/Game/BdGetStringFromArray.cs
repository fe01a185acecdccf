/*
 * Behavior Designer action that copies the string at a shared index in an array of shared strings
 * into a shared result.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Game
{
    [TaskCategory("String")]
    public class BdGetStringFromArray : Action
    {
        public SharedString[] strings;
        public SharedInt index;
        public SharedString result;

        public override TaskStatus OnUpdate()
        {
            Assertion.Assert(index.Value >= 0);

            // An index past the end fails the task and leaves result untouched.
            if (index.Value >= strings.Length)
                return TaskStatus.Failure;

            result.Value = strings[index.Value].Value;
            return TaskStatus.Success;
        }
    }
}
