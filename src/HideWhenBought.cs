/*
 * Deactivates every target object once the shop item reports PURCHASED; other states leave them
 * untouched.
 */
using UnityEngine;

using Game;

public class HideWhenBought : ShopItemBehaviour {

	[SerializeField]
	private GameObject[] targets;
	
	void Awake() {
		Assertion.Assert(this.targets.Length > 0);
	}

	public override void OnStateChange(ShopItemState state) {
		if(state == ShopItemState.PURCHASED) {
			for(int i = 0; i < targets.Length; i++) {
				targets[i].SetActive(false);
			}
		}
	}

}
