/*
 * Keeps a pan target inside a rectangular area so the camera's view never leaves it. Awake
 * measures the visible area in world units from the orthographic size and screen pixels. Init then
 * picks the panning area, where the serialized collider's bounds win over the argument, and passes
 * both areas to TouchDrag. Init reads touchDrag, so it only works after Awake; without a collider,
 * an outside caller must call it. UpdatePosition clamps each suggested position before moving the
 * target.
 */
using UnityEngine;

[RequireComponent(typeof(TouchInputProcessor))]
public class CameraPanning : BaseBehaviour {
  [SerializeField] private BoxCollider panningBoundsCollider;
  [SerializeField] private Transform panTarget;
  private Camera camera;
  private float unitsPerPixel;
  private TouchDrag touchDrag;
  private Bounds cameraBounds;
  private Bounds panningBounds;

  public Transform PanTarget { get { return panTarget; } }

  public void Init(Bounds panningBounds) {
    if (panningBoundsCollider == null) {
      this.panningBounds = panningBounds;
    }
    else {
      this.panningBounds = panningBoundsCollider.bounds;
    }
    touchDrag.Init(panTarget, cameraBounds, this.panningBounds);
  }

  private void Awake() {
    Assertion.AssertNotNull(panTarget);
    camera = this.GetRequiredComponent<Camera>();
    touchDrag = this.GetRequiredComponent<TouchDrag>();

    ResetCameraBounds();

    if (panningBoundsCollider != null) {
      Init(panningBoundsCollider.bounds);
    }
  }

  private void ResetCameraBounds() {
    // The orthographic size spans half the screen height, so size 5 on a 1000-pixel-tall screen
    // gives 0.01 world units per pixel.
    unitsPerPixel = camera.orthographicSize / (Screen.height * 0.5f);
    float cameraWidth = Screen.width * unitsPerPixel;
    cameraBounds = new Bounds(VectorUtils.ZERO, new Vector3(cameraWidth, camera.orthographicSize * 2f, 0f));
  }

  public void UpdatePosition(Vector3 suggestedPosition) {
    // Half the view width in world units, so the view's edges stay inside the bounds rather than
    // its centre.
    float xVariation = Screen.width * 0.5f * unitsPerPixel;
    float minX = panningBounds.min.x + xVariation;
    float maxX = panningBounds.max.x - xVariation;
    suggestedPosition.x = Mathf.Clamp(suggestedPosition.x, minX, maxX);

    float minY = panningBounds.min.y + camera.orthographicSize;
    float maxY = panningBounds.max.y - camera.orthographicSize;
    if (minY > maxY) { // When this happens, it means the field is smaller than the view port. View port is locked.
      suggestedPosition.y = 0;
    }
    else {
      suggestedPosition.y = Mathf.Clamp(suggestedPosition.y, minY, maxY);
    }

    // Keeps the target's current depth, so only x and y are panned.
    suggestedPosition.z = panTarget.position.z;
    panTarget.position = suggestedPosition;
  }
}
