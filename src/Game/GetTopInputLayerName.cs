/*
 * Behavior Designer action that stores the name of the input layer system's top layer in a shared
 * string, asserts it is not empty, then succeeds.
 */
using Game.Input;

namespace Game
{
    [BehaviorDesigner.Runtime.Tasks.TaskCategory("Game.Input")]
    public class GetTopInputLayerName : global::BehaviorDesigner.Runtime.Tasks.Action
    {
        public BehaviorDesigner.Runtime.SharedString result;

        public override global::BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            result.Value = InputLayerSystem.GetInstance().TopLayer();
            Assertion.AssertNotEmpty(result.Value);
            return global::BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }
    }
}
