using System.Collections.Generic;
using UnityEngine;

namespace Example {
    /// <summary>
    /// Does the engine's part of loading a scene: objects are built inactive with their inspector values,
    /// then the scene's roots are activated in order, which runs their Awake.
    /// </summary>
    public class SceneBuilder {
        private readonly List<GameObject> roots = new List<GameObject>();

        public GameObject Root(string name) {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            roots.Add(go);
            return go;
        }

        /// <summary>A root of this scene, before it is loaded.</summary>
        public GameObject Find(string name) {
            return roots.Find(root => root.name == name);
        }

        public static GameObject Child(string name, GameObject parent) {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go;
        }

        /// <summary>Adds a component and sets its serialized fields, given as name/value pairs.</summary>
        public static T Add<T>(GameObject go, params object[] fields) where T : Component {
            T component = go.AddComponent<T>();
            for (int i = 0; i < fields.Length; i += 2) {
                EngineHost.SetField(component, (string)fields[i], fields[i + 1]);
            }
            return component;
        }

        public void Load() {
            foreach (GameObject root in roots) {
                root.SetActive(true);
            }
            roots.Clear();
        }
    }
}
