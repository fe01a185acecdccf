using UnityEngine;

namespace BananaTree {
    /// <summary>Runs the tree in `treeData` (XML, see BntTreeLoader) on this GameObject, one tick each frame.</summary>
    public class BananaTreeBehaviour : MonoBehaviour {
        [SerializeField]
        private TextAsset treeData;

        private BntTree tree;
        private BntVariables variables;

        public BntVariables Variables {
            get {
                Load();
                return variables;
            }
        }

        /// <summary>Starts the tree again from its root; variables keep their values.</summary>
        public void Restart() {
            Load();
            tree.Reset();
        }

        private void Update() {
            Load();
            tree.Update();
        }

        private void FixedUpdate() {
            if (tree != null) {
                tree.FixedUpdate();
            }
        }

        private void Load() {
            if (tree != null) {
                return;
            }
            Assertion.AssertNotNull(treeData, "treeData");
            variables = new BntVariables();
            tree = BntTreeLoader.Load(treeData.text, gameObject, variables);
        }
    }
}
