using UnityEngine;

/// <summary>A button's look: its sprite shows the pressed or the normal sprite id.</summary>
public class ButtonView : MonoBehaviour {

	[SerializeField]
	private tk2dBaseSprite sprite;

	[SerializeField]
	private string normalSpriteId;

	[SerializeField]
	private string pressedSpriteId;

	private void Awake() {
		Assertion.AssertNotNull(sprite);
	}

	public void MarkAsPressed() {
		sprite.SetSprite(pressedSpriteId);
	}

	public void MarkAsNormal() {
		sprite.SetSprite(normalSpriteId);
	}
}
