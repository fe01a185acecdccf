using UnityEngine;

/// <summary>Tells whether a bounds overlaps the xy view rectangle of the orthographic camera on this object.</summary>
[RequireComponent(typeof(Camera))]
public class Camera2DVisibleBounds : MonoBehaviour {
    private Camera selfCamera;

    private void Awake() {
        selfCamera = GetComponent<Camera>();
        Assertion.AssertNotNull(selfCamera);
    }

    public bool IsVisible(Bounds bounds) {
        float halfHeight = selfCamera.orthographicSize;
        float halfWidth = halfHeight * selfCamera.aspect;
        Vector3 center = transform.position;
        return bounds.max.x >= center.x - halfWidth && bounds.min.x <= center.x + halfWidth
            && bounds.max.y >= center.y - halfHeight && bounds.min.y <= center.y + halfHeight;
    }
}
