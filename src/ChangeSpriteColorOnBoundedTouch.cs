/*
 * Tints a sprite while a bounded touch is held inside the object's area and restores the untouched
 * color when the touch moves out or is released inside. Awake connects three callbacks on the
 * required touch processor to ChangeColor, and the Activated flag, which can be changed at
 * runtime, gates every color change.
 */
using Common;
using UnityEngine;

/// <summary>
///     Changes the color of a sprite upon bounded touch.
/// </summary>
[RequireComponent(typeof(BoundedTouchProcessor))]
public class ChangeSpriteColorOnBoundedTouch : MonoBehaviour {
    [SerializeField] private tk2dSprite sprite;
    [SerializeField] private Color untouchedColor = Color.white;
    [SerializeField] private Color touchedColor = Color.white;
    [SerializeField] private bool activated = true;

    void Awake() {
        Assertion.AssertNotNull(sprite);
        Assertion.AssertNotNull(untouchedColor);
        Assertion.AssertNotNull(touchedColor);

        BoundedTouchProcessor boundedTouchProcessor = GetComponent<BoundedTouchProcessor>();
        Assertion.AssertNotNull(boundedTouchProcessor);
        boundedTouchProcessor.AddTouchedInsideAction(delegate { ChangeColor(touchedColor); });
        boundedTouchProcessor.AddTouchMovedOutsideAction(delegate { ChangeColor(untouchedColor); });
        boundedTouchProcessor.AddTouchReleasedInsideAction(delegate { ChangeColor(untouchedColor); });
    }

    private void ChangeColor(Color color) {
        // When deactivated, touch events leave the sprite's current color unchanged instead of
        // resetting it.
        if (activated) {
            sprite.color = color;
        }
    }

    public bool Activated {
        get {
            return activated;
        }

        set {
            activated = value;
        }
    }
}
