// Stand-in for the Unity engine's Instantiate: clones an object with its children and components, copying the
// serialized fields (public or [SerializeField]) and pointing references inside the original at their clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    static class Cloner {
        internal static Object Instantiate(Object original) {
            GameObject source = original is Component c ? c.gameObject : (GameObject)original;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CreateTree(source, map);
            foreach (KeyValuePair<object, object> pair in map) {
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
            }
            clone.name = source.name + "(Clone)";
            clone.transform.localPosition = source.transform.position;
            clone.transform.localScale = source.transform.lossyScale;
            List<GameObject> tree = clone.transform.Subtree();
            bool[] before = new bool[tree.Count];
            clone.isAsset = false;
            EngineHost.ApplyActivation(tree, before);
            return (Object)map[original];
        }

        static GameObject CreateTree(GameObject source, Dictionary<object, object> map) {
            GameObject go = new GameObject(source.name);
            go.isAsset = true;
            if (!source.activeSelf) go.SetActive(false);
            go.layer = source.layer;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            go.transform.localEulerAngles = source.transform.localEulerAngles;
            foreach (Component c in source.components) {
                if (c is Transform || c.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(go);
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children) {
                GameObject childClone = CreateTree(child.gameObject, map);
                childClone.isAsset = false;
                childClone.transform.parent = go.transform;
                childClone.transform.localPosition = child.localPosition;
                childClone.transform.localScale = child.localScale;
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map) {
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    f.SetValue(to, Copy(f.GetValue(from), map));
                }
            }
        }

        /// <summary>References inside the cloned tree are remapped; arrays, lists and serializable classes are copied.</summary>
        static object Copy(object value, Dictionary<object, object> map) {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Object) return map.TryGetValue(value, out object mapped) ? mapped : value;
            if (value is Array array) {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; ++i) copy.SetValue(Copy(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType) {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Copy(item, map));
                return copy;
            }
            if (value.GetType().IsDefined(typeof(SerializableAttribute), false)) {
                object copy = Activator.CreateInstance(value.GetType(), true);
                CopyFields(value, copy, map);
                return copy;
            }
            // Any other reference, such as a Dictionary or an instance of a class without
            // [Serializable], is shared by the original and the clone here. Unity does not
            // serialize such fields, so there the clone keeps its own initial value.
            return value;
        }
    }
}
