// Stand-in for the Unity engine's Transform: a parent/child tree with world and local position and scale
// (rotation is kept but is cosmetic, as the game only uses Quaternion.identity).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable {
        [System.NonSerialized] private Transform parentTransform;
        [System.NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 lossyScale {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public Vector3 position {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        /// <summary>
        /// Rotation is not applied here, unlike Unity, whose TransformPoint also rotates the local
        /// point.
        /// </summary>
        public Vector3 TransformPoint(Vector3 local) { return position + Vector3.Scale(lossyScale, local); }

        public Vector3 InverseTransformPoint(Vector3 world) {
            Vector3 scale = lossyScale, offset = world - position;
            return new Vector3(Divide(offset.x, scale.x), Divide(offset.y, scale.y), Divide(offset.z, scale.z));
        }

        static float Divide(float value, float by) { return by == 0 ? 0 : value / by; }

        /// <summary>Setting the parent keeps the world position and scale, as the engine does.</summary>
        public Transform parent {
            get { return parentTransform; }
            set {
                if (parentTransform == value) return;
                List<GameObject> tree = Subtree();
                bool[] before = tree.ConvertAll(g => g.activeInHierarchy).ToArray();
                Vector3 worldPosition = position, worldScale = lossyScale;
                if (parentTransform != null) parentTransform.children.Remove(this);
                else EngineHost.RemoveRoot(gameObject);
                parentTransform = value;
                if (value != null) value.children.Add(this);
                else EngineHost.AddRoot(gameObject);
                Vector3 parentScale = value == null ? Vector3.one : value.lossyScale;
                localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
                position = worldPosition;
                EngineHost.ApplyActivation(tree, before);
            }
        }

        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public Transform FindChild(string childName) {
            foreach (Transform child in children) if (child.name == childName) return child;
            return null;
        }

        public Transform Find(string childName) { return FindChild(childName); }

        /// <summary>Enumerates a snapshot, so children may leave while the caller iterates.</summary>
        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

        /// <summary>
        /// Only localEulerAngles changes here and rotation stays as it is, unlike Unity, where
        /// Rotate turns the transform.
        /// </summary>
        public void Rotate(Vector3 eulerAngles) { localEulerAngles += eulerAngles; }

        public void Translate(Vector3 translation, Space relativeTo) {
            if (relativeTo == Space.Self) localPosition += translation;
            else position += translation;
        }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

        /// <summary>This object and all its descendants, parents first.</summary>
        internal List<GameObject> Subtree() {
            List<GameObject> result = new List<GameObject>();
            Collect(result);
            return result;
        }

        void Collect(List<GameObject> result) {
            result.Add(gameObject);
            foreach (Transform child in children) child.Collect(result);
        }
    }
}
