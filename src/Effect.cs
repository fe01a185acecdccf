/*
 * Abstract base for effects; Init is a no-op unless a subclass overrides it.
 */
using UnityEngine;

public abstract class Effect : BaseBehaviour {

	public virtual void Init(Vector3 position, Transform parent) {
	}
}
