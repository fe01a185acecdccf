/*
 * Gives MonoBehaviour subclasses shared helpers: a component lookup that asserts the component
 * exists, cached accessors for the object's Transform and TileTransform filled on first use,
 * logging prefixed with the object's name, and a coroutine that runs an action one frame later.
 */
using System;
using System.Collections;
using Common.Logger;
using UnityEngine;

public class BaseBehaviour : MonoBehaviour {
    private Transform selfTransform;
    private TileTransform tileTransform;

    public C GetRequiredComponent<C>() where C : Component {
        C component = this.GetComponent<C>();
        Assertion.AssertNotNull(component);
        return component;
    }

    public Transform SelfTransform {
        get {
            if (this.selfTransform == null) {
                this.selfTransform = this.transform;
            }

            return this.selfTransform;
        }
    }
    
    public TileTransform SelfTileTransform {
        get {
            if (this.tileTransform == null) {
                this.tileTransform = this.GetRequiredComponent<TileTransform>();
            }

            return this.tileTransform;
        }
    }

    public void Log(string message) {
        Common.Logger.Logger.GetInstance().Log(this.gameObject.name + ": " + message);
    }

    protected IEnumerator DoOneFrameLater(Action action) {
        // Yielding 0 suspends the coroutine until the next frame, so the action runs one frame
        // after the coroutine is started.
        yield return 0;
        action.Invoke();
    }
}
