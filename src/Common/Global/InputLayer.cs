using Common;
using UnityEngine;

/// <summary>A named input layer; it is active while it is in the InputLayerStack.</summary>
public class InputLayer : MonoBehaviour {

    // A modal (or lock) layer takes every touch, so layers below it get none.
    [SerializeField]
    private bool modal;

    // Another layer takes the touches inside its bounds, as its reference camera sees them.
    [SerializeField]
    private Collider[] touchBounds = new Collider[0];

    [SerializeField]
    private Camera referenceCamera;

    public bool IsActive { get; internal set; }

    public bool RespondsToTouchPosition(Vector3 screenPosition) {
        return modal || System.Array.Exists(touchBounds, bounds => bounds.bounds.Contains2D(referenceCamera.ScreenToWorldPoint(screenPosition)));
    }
}
