/*
 * A behavior tree action that looks up a named GameObject in the VariablesPool on its own object,
 * stores it in a shared variable and reports success.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Game
{
    [TaskCategory("Game.VariablePool")]
    public class GetGameObjectFromPool : Action
    {
        public SharedGameObject result;
        public SharedString variableName;

        private VariablesPool pool;

        public override void OnAwake()
        {
            // The pool must be on the same GameObject as the tree, and it is fetched only once, at
            // awake.
            pool = gameObject.GetComponent<VariablesPool>();
            Assertion.AssertNotNull(pool);
        }

        public override TaskStatus OnUpdate()
        {
            // An unknown name throws from the pool's dictionary lookup; the task does not return
            // Failure.
            result.Value = pool.GetGameObject(variableName.Value);
            return TaskStatus.Success;
        }
    }
}
