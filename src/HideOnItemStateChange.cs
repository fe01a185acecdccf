/*
 * Deactivates its target objects when the shop item enters the state named in the inspector, and
 * never reactivates them.
 */
using UnityEngine;

public class HideOnItemStateChange : ShopItemBehaviour {
	
	[SerializeField]
	private GameObject[] targets;
	
	[SerializeField]
	private string stateAsString;

	private Game.ShopItemState convertedState;

	void Awake() {
		Assertion.Assert(this.targets.Length > 0);
		Assertion.AssertNotEmpty(this.stateAsString);

		// Converted once here, so later checks are reference comparisons against a shared
		// ShopItemState instance.
		this.convertedState = Game.ShopItemState.Convert(this.stateAsString);
	}

	public override void OnStateChange(Game.ShopItemState state) {
		if(state ==  convertedState) {
			for(int i = 0; i < targets.Length; i++) {
				targets[i].SetActive(false);
			}
		}
	}

}
