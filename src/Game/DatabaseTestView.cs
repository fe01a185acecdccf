/*
 * View that destroys its own game object immediately in Awake.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
namespace Game {

    public class DatabaseTestView : View {
        private void Awake() {
            GameObject.DestroyImmediate(gameObject);
        }
    }
}
