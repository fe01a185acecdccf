using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace BananaTree {
    /// <summary>A value an action reads or writes; shared when bound to a tree variable.</summary>
    public abstract class BntVariable {
        /// <summary>Sets the value from its text in tree data; `agent` runs the tree.</summary>
        internal abstract void Parse(string text, GameObject agent);
    }

    public abstract class BntVariable<T> : BntVariable {
        private T value;
        // Set when tree data reads the value from the agent each time (see BntFloat).
        internal System.Func<T> source;

        public T Value { get { return source != null ? source() : value; } set { this.value = value; } }
    }

    public class BntBool : BntVariable<bool> {
        internal override void Parse(string text, GameObject agent) {
            Value = bool.Parse(text);
        }
    }

    /// <summary>Text form: a number, or "Component.Method" / "1/Component.Method": what that method of the agent answers
    /// (or its inverse) when read, e.g. the unit's speed, or an attack interval from its attack rate.</summary>
    public class BntFloat : BntVariable<float> {
        internal override void Parse(string text, GameObject agent) {
            bool inverse = text.StartsWith("1/");
            string[] names = (inverse ? text.Substring(2) : text).Split('.');
            if (names.Length == 2 && char.IsLetter(names[0][0])) {
                Component component = System.Array.Find(agent.GetComponents<Component>(), c => c.GetType().Name == names[0]);
                System.Reflection.MethodInfo method = component.GetType().GetMethod(names[1]);
                source = () => {
                    float value = System.Convert.ToSingle(method.Invoke(component, null));
                    return inverse ? 1f / value : value;
                };
                return;
            }
            Value = float.Parse(text, CultureInfo.InvariantCulture);
        }
    }

    public class BntString : BntVariable<string> {
        internal override void Parse(string text, GameObject agent) {
            Value = text;
        }
    }

    /// <summary>Text form "x,y,z".</summary>
    public class BntVector3 : BntVariable<Vector3> {
        internal override void Parse(string text, GameObject agent) {
            string[] parts = text.Split(',');
            Value = new Vector3(float.Parse(parts[0], CultureInfo.InvariantCulture),
                    float.Parse(parts[1], CultureInfo.InvariantCulture),
                    float.Parse(parts[2], CultureInfo.InvariantCulture));
        }
    }

    /// <summary>Text form: "" or "." for the agent itself, otherwise the name of a child of the agent.</summary>
    public class BntGameObject : BntVariable<GameObject> {
        internal override void Parse(string text, GameObject agent) {
            Value = text == "" || text == "." ? agent : agent.transform.FindChild(text).gameObject;
        }
    }

    /// <summary>Typed view of a tree's variables.</summary>
    public class BntVariableMap<T> where T : BntVariable {
        private readonly Dictionary<string, BntVariable> all;

        internal BntVariableMap(Dictionary<string, BntVariable> all) {
            this.all = all;
        }

        /// <summary>The variable of that name and type, or null.</summary>
        public T Get(string name) {
            BntVariable variable;
            all.TryGetValue(name, out variable);
            return variable as T;
        }
    }

    /// <summary>The named variables of one tree.</summary>
    public class BntVariables {
        internal readonly Dictionary<string, BntVariable> All = new Dictionary<string, BntVariable>();

        public BntVariables() {
            BoolMap = new BntVariableMap<BntBool>(All);
        }

        public BntVariableMap<BntBool> BoolMap { get; private set; }
    }
}
