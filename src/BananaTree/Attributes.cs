using System;

namespace BananaTree {
    /// <summary>Names the group an action is listed under in the tree editor.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ActionGroupAttribute : Attribute {
        public ActionGroupAttribute(string group) {
            Group = group;
        }

        public string Group { get; private set; }
    }

    /// <summary>Marks an action property that tree data must bind to a variable (an output).</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UseVariableAttribute : Attribute {
    }
}
