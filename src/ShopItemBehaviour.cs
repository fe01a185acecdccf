using UnityEngine;

/// <summary>
/// A visual that follows the state of the shop item whose ShopItemController sits on the same object.
/// </summary>
public abstract class ShopItemBehaviour : MonoBehaviour {

	public abstract void OnStateChange(Game.ShopItemState state);

}
