/*
 * Destroys its game object unconditionally whenever Awake runs, on every platform.
 */
using UnityEngine;

public class DestroyOnNonWindows : MonoBehaviour {
	void Awake() {
        Destroy(gameObject);
	}
}
