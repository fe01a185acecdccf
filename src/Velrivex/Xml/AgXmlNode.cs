/*
 * Holds one parsed XML element as AgXmlReader builds it: a tag, a name-to-value attribute map and
 * the child elements in order, with typed getters that parse attribute text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Velrivex.Xml {
    /// An XML element: its tag, attributes and child elements in document order.
    public class AgXmlNode {
        private readonly string tagName;
        private readonly Dictionary<string, string> attributes = new Dictionary<string, string>();
        private readonly List<AgXmlNode> children = new List<AgXmlNode>();

        public AgXmlNode(string tagName) {
            this.tagName = tagName;
        }

        public string TagName {
            get { return tagName; }
        }

        public List<AgXmlNode> Children {
            // Returns the live list rather than a copy; AgXmlReader adds children through it.
            get { return children; }
        }

        public void SetAttribute(string name, string value) {
            // Setting an existing name overwrites its value.
            attributes[name] = value;
        }

        public string GetAttribute(string name) {
            string value;
            return attributes.TryGetValue(name, out value) ? value : null;
        }

        public int GetAttributeAsInt(string name) {
            // A missing attribute passes null to int.Parse, which throws. The invariant culture
            // makes "1.5"-style text parse the same whatever the machine's locale.
            return int.Parse(GetAttribute(name), CultureInfo.InvariantCulture);
        }

        public float GetAttributeAsFloat(string name) {
            return float.Parse(GetAttribute(name), CultureInfo.InvariantCulture);
        }

        public bool GetAttributeAsBool(string name) {
            // bool.Parse accepts only "true" or "false", in any case, with surrounding whitespace
            // allowed; "1" or "yes" throw.
            return bool.Parse(GetAttribute(name));
        }

        public bool HasAttribute(string name) {
            return attributes.ContainsKey(name);
        }

        public bool ContainsAttribute(string name) {
            return HasAttribute(name);
        }

        public AgXmlNode FindFirstNodeInChildren(string tag) {
            foreach (AgXmlNode child in children) {
                // Tags are compared with ==, which is ordinal and case-sensitive. The first match
                // in document order wins, and only direct children are searched.
                if (child.tagName == tag) {
                    return child;
                }
            }
            return null;
        }

        public void TraverseChildren(Action<AgXmlNode> visitor) {
            foreach (AgXmlNode child in children) {
                visitor(child);
            }
        }
    }
}
