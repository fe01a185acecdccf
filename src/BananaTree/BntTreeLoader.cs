/*
 * Parses the tree XML in one pass. Load walks the root's child elements, declaring variables or
 * building nodes through the recursive Node, which creates composites, the built-in actions or
 * Action types found by reflection, and then binds their Bnt* properties through Bind. A $
 * reference resolves against whatever the shared BntVariables holds when its node is built, so a
 * Variables element placed after the root node is not visible to it. Unknown node names,
 * unresolved types, a missing root and bad bindings fail through exceptions or assertions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using UnityEngine;

namespace BananaTree {
    /// <summary>Builds a tree and its variables from XML for one agent GameObject.</summary>
    // <BananaTree name="..."> holds an optional <Variables> (<Bool|Float|String|Vector3|GameObject name=".." value=".."/>)
    // and one root node: Selector, Sequence, Parallel, ExecuteOnce (one child), TimedWait (timeReference),
    // MoveToCheckByDistance (moves the agent; timeReference, ignoreZ, useLocalPosition, stopDistance) or
    // Action (type = full class name). An attribute named like a Bnt* property binds it: "$Name" to a variable, else a constant.
    internal class BntTreeLoader {
        private readonly GameObject agent;
        private readonly BntVariables variables;

        private BntTreeLoader(GameObject agent, BntVariables variables) {
            this.agent = agent;
            this.variables = variables;
        }

        public static BntTree Load(string xml, GameObject agent, BntVariables variables) {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            BntTreeLoader loader = new BntTreeLoader(agent, variables);
            BntNode root = null;
            // Every element other than Variables is built as a node, and the last one becomes the
            // root.
            foreach (XmlElement element in Elements(document.DocumentElement)) {
                if (element.Name == "Variables") {
                    loader.DeclareVariables(element);
                } else {
                    root = loader.Node(element);
                }
            }
            Assertion.AssertNotNull(root, "BananaTree: no root node");
            return new BntTree(document.DocumentElement.GetAttribute("name"), root);
        }

        private static IEnumerable<XmlElement> Elements(XmlElement parent) {
            return parent.ChildNodes.OfType<XmlElement>();
        }

        private void DeclareVariables(XmlElement parent) {
            foreach (XmlElement element in Elements(parent)) {
                // The element name chooses the type, for example Float gives BananaTree.BntFloat.
                // The true flag makes an unknown name throw.
                Type type = typeof(BntVariable).Assembly.GetType("BananaTree.Bnt" + element.Name, true);
                BntVariable variable = (BntVariable)Activator.CreateInstance(type);
                if (element.HasAttribute("value")) {
                    variable.Parse(element.GetAttribute("value"), agent);
                }
                // A repeated name replaces the earlier variable.
                variables.All[element.GetAttribute("name")] = variable;
            }
        }

        private BntNode Node(XmlElement element) {
            string name = element.GetAttribute("name");
            // GetAttribute returns an empty string for a missing attribute, so neither value is
            // ever null.
            string timeReference = element.GetAttribute("timeReference");
            switch (element.Name) {
                case "Selector":
                    return AddChildren(new BntSelector(name), element);
                case "Sequence":
                    return AddChildren(new BntSequence(name), element);
                case "Parallel":
                    return AddChildren(new BntParallel(name), element);
                case "ExecuteOnce":
                    // Single throws unless there is exactly one child element.
                    return new BntExecuteOnce(Node(Elements(element).Single()));
                case "TimedWait":
                    return Bind(new BntTimedWait(name, timeReference), element);
                case "MoveToCheckByDistance":
                    // Parsing with the invariant culture reads "0.5" the same way under every
                    // locale. A missing attribute gives 0.
                    float stopDistance = element.HasAttribute("stopDistance")
                            ? float.Parse(element.GetAttribute("stopDistance"), CultureInfo.InvariantCulture) : 0f;
                    return Bind(new BntMoveToCheckByDistance(name, agent.transform,
                            element.GetAttribute("useLocalPosition") == "true", element.GetAttribute("ignoreZ") == "true",
                            stopDistance, timeReference), element);
                case "Action":
                    // type must be a full name in the assembly that holds BntAction, and Activator
                    // needs a public parameterless constructor.
                    Type type = typeof(BntAction).Assembly.GetType(element.GetAttribute("type"), true);
                    BntAction action = (BntAction)Activator.CreateInstance(type);
                    action.Agent = agent;
                    return Bind(action, element);
                default:
                    throw new FormatException("BananaTree: unknown node <" + element.Name + ">");
            }
        }

        private BntNode AddChildren(BntComposite composite, XmlElement element) {
            foreach (XmlElement child in Elements(element)) {
                composite.AddChild(Node(child));
            }
            return composite;
        }

        /// <summary>Gives every Bnt* property of the node its variable ("$Name") or its constant (text); unnamed ones keep
        /// (or get) a private default. A [UseVariable] property must be bound to a variable.</summary>
        private BntNode Bind(BntNode node, XmlElement element) {
            // Every public property typed as some BntVariable is bound; all other properties are
            // skipped.
            foreach (PropertyInfo property in node.GetType().GetProperties()) {
                if (!typeof(BntVariable).IsAssignableFrom(property.PropertyType)) {
                    continue;
                }
                string text = element.HasAttribute(property.Name) ? element.GetAttribute(property.Name) : null;
                // For example, WaitTime="$delay" binds the variable named delay, so every node
                // naming it shares one instance.
                if (text != null && text.StartsWith("$")) {
                    BntVariable variable;
                    // TryGetValue leaves variable null when the name is absent, and
                    // IsInstanceOfType then fails. An absent variable and a wrongly typed one trip
                    // the same assertion.
                    variables.All.TryGetValue(text.Substring(1), out variable);
                    Assertion.Assert(property.PropertyType.IsInstanceOfType(variable),
                            "BananaTree: no " + property.PropertyType.Name + " variable " + text);
                    property.SetValue(node, variable);
                    continue;
                }
                Assertion.Assert(!property.IsDefined(typeof(UseVariableAttribute), true),
                        "BananaTree: " + node.GetType().Name + "." + property.Name + " needs a variable");
                // Keeps the instance the node's constructor created, such as BntTimedWait's
                // WaitTime, and creates one only when the property is null.
                BntVariable constant = (BntVariable)property.GetValue(node)
                        ?? (BntVariable)Activator.CreateInstance(property.PropertyType);
                // Without an attribute, the constant keeps its default value.
                if (text != null) {
                    constant.Parse(text, agent);
                }
                property.SetValue(node, constant);
            }
            return node;
        }
    }
}
