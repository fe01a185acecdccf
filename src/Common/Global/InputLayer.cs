using UnityEngine;

/// <summary>A named input layer; it is active while it is in the InputLayerStack.</summary>
public class InputLayer : MonoBehaviour {

    // A modal (or lock) layer takes every touch, so layers below it get none.
    [SerializeField]
    private bool modal;

    public bool IsActive { get; internal set; }

    public bool RespondsToTouchPosition(Vector3 screenPosition) {
        return modal;
    }
}
