/*
 * Behavior Designer action that copies the world position of the source game object's transform
 * into a shared vector, then reports success.
 */
using System;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Game
{
    [TaskCategory("General.Transform")]
    public class BdGetPosition : global::BehaviorDesigner.Runtime.Tasks.Action
    {
        public SharedGameObject source;
        public SharedVector3 result;

        public override TaskStatus OnUpdate()
        {
            result.Value = source.Value.transform.position;
            return TaskStatus.Success;
        }
    }
}
