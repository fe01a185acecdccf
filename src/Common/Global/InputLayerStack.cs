using System.Collections.Generic;
using UnityEngine;

namespace Game.Input {

    /// <summary>The stack of input layers; the top one is the latest pushed.</summary>
    public class InputLayerStack : MonoBehaviour {
        private readonly List<InputLayer> layers = new List<InputLayer>();

        public void Push(InputLayer layer) {
            layers.Add(layer);
            layer.IsActive = true;
        }

        public void Pop() {
            Assertion.Assert(layers.Count > 0, "The input layer stack is empty");
            InputLayer layer = layers[layers.Count - 1];
            layers.RemoveAt(layers.Count - 1);
            layer.IsActive = layers.Contains(layer);
        }

        public InputLayer Top() {
            return layers.Count > 0 ? layers[layers.Count - 1] : null;
        }

        // True when a layer above the requester takes the touch; a null requester lets every layer answer.
        public bool RespondsToTouchPosition(Vector3 screenPosition, InputLayer requester) {
            for (int i = layers.Count - 1; i >= 0; i--) {
                if (layers[i] == requester) {
                    return false;
                }
                if (layers[i].RespondsToTouchPosition(screenPosition)) {
                    return true;
                }
            }
            return false;
        }
    }
}
