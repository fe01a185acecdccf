// Stand-in for the Behavior Designer runtime: the task base classes, statuses, shared variables and attributes that
// the game's tasks are written against. No tree asset runs here; a tree of one task (BehaviorTree) hands the task its
// owner and variables and runs it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using BehaviorDesigner.Runtime.Tasks;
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

    /// <summary>
    /// A tree of one task, owned by this object: each shared variable field of the task is bound to the tree's variable
    /// of its name (a default one where the tree has none); the task is awoken and started, then updated each frame
    /// until it succeeds or fails, and how it ended is printed as "task NAME STATUS".
    /// </summary>
    public class BehaviorTree : MonoBehaviour {
        public Task task;
        private readonly Dictionary<string, object> variables = new Dictionary<string, object>();

        public void SetVariableValue(string name, object value) { variables[name] = value; }

        void Start() {
            foreach (FieldInfo field in task.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                if (field.FieldType.BaseType?.IsGenericType != true || field.FieldType.BaseType.GetGenericTypeDefinition() != typeof(SharedVariable<>)) continue;
                object shared = Activator.CreateInstance(field.FieldType);
                if (variables.TryGetValue(field.Name, out object value)) {
                    PropertyInfo property = field.FieldType.GetProperty("Value");
                    property.SetValue(shared, Bind(value, property.PropertyType));
                    field.FieldType.GetProperty("IsShared").SetValue(shared, true);
                }
                field.SetValue(task, shared);
            }
            task.gameObject = gameObject;
            task.OnAwake();
            task.OnStart();
        }

        /// <summary>A variable's value as the tree holds it: a GameObject or Transform is the scene object of that name, a Vector3 "X,Y,Z".</summary>
        static object Bind(object value, Type type) {
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            if (type == typeof(GameObject)) return GameObject.Find(text);
            if (type == typeof(Transform)) return GameObject.Find(text)?.transform;
            if (type == typeof(Vector3)) {
                float[] xyz = Array.ConvertAll(text.Split(','), n => float.Parse(n, CultureInfo.InvariantCulture));
                return new Vector3(xyz[0], xyz[1], xyz[2]);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        void Update() {
            TaskStatus status = task.OnUpdate();
            if (status != TaskStatus.Running) {
                Debug.Log("task " + task.GetType().Name + " " + status);
                Destroy(gameObject);
            }
        }
    }
}
