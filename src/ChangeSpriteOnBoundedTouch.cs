/*
 * Swaps a sprite's frame by id on touch: the touched id when a touch lands inside the bounds, and
 * the untouched id when it moves out or is released inside. Either a tk2dSprite or a
 * tk2dBaseSprite may be assigned, and Awake falls back to the sprite field so that every swap goes
 * through baseSprite.
 */
using Common;
using UnityEngine;

/// <summary>
///     Changes the sprite that is used when pressing/touching down a button.
/// </summary>
[RequireComponent(typeof(BoundedTouchProcessor))]
public class ChangeSpriteOnBoundedTouch : MonoBehaviour {
    [SerializeField] private tk2dSprite sprite;
    [SerializeField] private tk2dBaseSprite baseSprite;
    [SerializeField] private string untouchedSpriteId;
    [SerializeField] private string touchedSpriteId;

    void Awake() {
        Assertion.Assert(sprite != null || baseSprite != null);
        Assertion.AssertNotNull(untouchedSpriteId);
        Assertion.AssertNotNull(touchedSpriteId);

        if (baseSprite == null) {
            baseSprite = sprite;
        }

        BoundedTouchProcessor boundedTouchProcessor = GetComponent<BoundedTouchProcessor>();
        Assertion.AssertNotNull(boundedTouchProcessor);
        boundedTouchProcessor.AddTouchedInsideAction(delegate { ChangeSprite(touchedSpriteId); });
        boundedTouchProcessor.AddTouchMovedOutsideAction(delegate { ChangeSprite(untouchedSpriteId); });
        boundedTouchProcessor.AddTouchReleasedInsideAction(delegate { ChangeSprite(untouchedSpriteId); });
    }

    private void ChangeSprite(string spriteId) {
        baseSprite.SetSprite(spriteId);
    }

    /// <summary>
    /// Replaces both ids and shows the untouched one immediately. The touch delegates read the
    /// fields only when they run, so later touches use the new ids.
    /// </summary>
    public void SetSpriteIds(string untouchedSpriteId, string touchedSpriteId) {
        this.untouchedSpriteId = untouchedSpriteId;
        this.touchedSpriteId = touchedSpriteId;
        ChangeSprite(this.untouchedSpriteId);
    }
}
