/*
 * Holds a serialized color and applies it to the sibling tk2d sprite in Awake and on every
 * ChangeColor call. The sprite is fetched lazily, so ApplyColor works even before Awake.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dBaseSprite))]
public class ColoredSprite : MonoBehaviour {
  private tk2dBaseSprite sprite;
  [SerializeField] private Color color;

  private tk2dBaseSprite Sprite {
    get {
      if (sprite == null) {
        sprite = GetComponent<tk2dBaseSprite>();
      }
      return sprite;
    }
  }

	// Use this for initialization
	private void Awake() {
    ApplyColor();
	}

  public void ApplyColor() {
    Sprite.color = color;
  }

  // Properties
  public Color Color {
    get {
      return color;
    }
  }

  // Methods
  public void ChangeColor(Color color) {
    this.color = color;
    ApplyColor();
  }
}
