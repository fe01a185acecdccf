// Stand-in for the Behavior Designer runtime: the task base classes, statuses, shared variables and attributes that
// the game's tasks are written against. No tree asset runs here; a host hands a task its owner and variables.
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks {
    public enum TaskStatus { Inactive, Failure, Success, Running }

    /// <summary>A tree node: awoken once, started on each run, updated until it stops returning Running.</summary>
    public abstract class Task {
        /// <summary>The object that owns the tree.</summary>
        public GameObject gameObject;

        public virtual void OnAwake() { }

        public virtual void OnStart() { }

        public virtual TaskStatus OnUpdate() { return TaskStatus.Success; }
    }

    public abstract class Action : Task { }

    public abstract class Conditional : Task { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TaskCategoryAttribute : Attribute {
        public TaskCategoryAttribute(string category) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Class)]
    public sealed class TooltipAttribute : Attribute {
        public TooltipAttribute(string tooltip) { }
    }
}

namespace BehaviorDesigner.Runtime {
    /// <summary>A task's variable; a shared one is the tree's, seen by every task bound to it.</summary>
    public abstract class SharedVariable<T> {
        public T Value { get; set; }

        public bool IsShared { get; set; }
    }

    public class SharedInt : SharedVariable<int> { }

    public class SharedFloat : SharedVariable<float> { }

    public class SharedString : SharedVariable<string> { }

    public class SharedVector3 : SharedVariable<Vector3> { }

    public class SharedGameObject : SharedVariable<GameObject> { }

    public class SharedTransform : SharedVariable<Transform> { }
}
