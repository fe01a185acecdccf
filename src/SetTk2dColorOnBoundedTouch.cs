/*
 * Switches a target sprite between an idle color and a pressed color from the required touch
 * processor's callbacks: pressed when a touch lands inside, idle when it moves outside or is
 * released inside. Both colors default to white, so nothing visibly changes until they are set.
 */
using Common;
using UnityEngine;

/// <summary>
///     Sets the color of a sprite based on user's touch interaction.
/// </summary>
[RequireComponent(typeof(BoundedTouchProcessor))]
public class SetTk2dColorOnBoundedTouch : MonoBehaviour {
    [SerializeField] private tk2dSprite target;
    [SerializeField] private Color idleColor = Color.white;
    [SerializeField] private Color pressedColor = Color.white;

    void Awake() {
        BoundedTouchProcessor boundedTouchProcessor = GetComponent<BoundedTouchProcessor>();
        boundedTouchProcessor.AddTouchMovedOutsideAction(delegate { SetIdleColor(); });
        boundedTouchProcessor.AddTouchReleasedInsideAction(delegate { SetIdleColor(); });
        boundedTouchProcessor.AddTouchedInsideAction(delegate { SetPressedColor(); });
    }

    private void SetIdleColor() {
        target.color = idleColor;
    }

    private void SetPressedColor() {
        target.color = pressedColor;
    }
}
