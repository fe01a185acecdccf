/*
 * A process-wide singleton that gives name-based access to one InputLayerStack and its InputLayer
 * components, found in the scene by game-object name. The stack is found lazily on first use, and
 * each layer is cached in layerMap after its first lookup. Push and Pop work by name. Pop asserts
 * that the named layer is on top, so pops must mirror pushes in reverse order. The lock layer is a
 * named layer with shortcut methods.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Input {

    public class InputLayerSystem {

        private InputLayerStack layerStack;
        private Dictionary<string, InputLayer> layerMap;

        private const string LOCK_INPUT_LAYER = "LockInputLayer";

        private InputLayerSystem() {
            layerMap = new Dictionary<string, InputLayer>();
        }

        /// <summary>
        /// Built at type initialisation. The private constructor makes GetInstance the only way to
        /// reach it.
        /// </summary>
        private static InputLayerSystem ONLY_INSTANCE = new InputLayerSystem ();
        public static InputLayerSystem GetInstance() {
            return ONLY_INSTANCE;
        }

        public void Push(string layerName) {
            GetLayerStack().Push(GetInputLayer(layerName));
        }

        public void Pop(string layerName) {
            InputLayer layer = GetInputLayer(layerName);
            InputLayer topLayer = GetLayerStack().Top();
            // Pop never searches deeper in the stack; it only checks and removes the top entry.
            Assertion.Assert(topLayer == layer, "The top of the stack should be " + layerName + ". Currently it's " + topLayer.name);
            GetLayerStack().Pop();
        }

        public string TopLayer() {
            // Returns the game-object name, which is the same name used for lookup, so callers can
            // compare it with their own layer name.
            return GetLayerStack().Top().gameObject.name;
        }

        public bool RespondsToTouchPosition(Vector3 touchPos, InputLayer requesterLayer = null) {
            return GetLayerStack().RespondsToTouchPosition(touchPos, requesterLayer);
        }

        private InputLayerStack GetLayerStack() {
            // Looked up once and then reused for the life of the process.
            if (layerStack == null) {
                layerStack = Utils.GetComponent<InputLayerStack>("InputLayerStack");
            }
            return layerStack;
        }

        private InputLayer GetInputLayer(string layerName) {
            // Whatever the first lookup returns is stored, so later calls with the same name skip
            // the scene search.
            if (!layerMap.ContainsKey(layerName)) {
                InputLayer layer = Utils.GetComponent<InputLayer>(layerName);
                layerMap[layerName] = layer;
                return layer;
            }
            return layerMap[layerName];
        }

        public void PushLockLayer() {
            Push(LOCK_INPUT_LAYER);
        }

        public void PopLockLayer() {
            Pop(LOCK_INPUT_LAYER);
        }
    }
}
