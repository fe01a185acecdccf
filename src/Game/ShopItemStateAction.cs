/*
 * Defines an inspector-configured rule that switches a set of GameObjects on or off when a shop
 * item reaches a named state. Execute converts stateToExecute on every call and compares it by
 * reference with the given state. On a mismatch it does nothing.
 */
using UnityEngine;

namespace Game {

	[System.Serializable]
	public class ShopItemStateAction {

		public enum ShopItemAction {
			ACTIVATE,
			DEACTIVATE
		}

		[SerializeField]
		private string stateToExecute;

		[SerializeField]
		private ShopItemAction action;
		
		[SerializeField]
		private GameObject[] targets;

		public void Execute(ShopItemState state) {
			if(ShopItemState.Convert(stateToExecute) != state) {
				return;
			}

			switch(action) {
				case ShopItemAction.ACTIVATE:
					Activate();
					break;

				case ShopItemAction.DEACTIVATE:
					Deactivate();
					break;
			}
		}

		private void Deactivate() {
			for(int i = 0; i < targets.Length; i++) {
				targets[i].SetActive(false);
			}
		}

		private void Activate() {
			for(int i = 0; i < targets.Length; i++) {
				targets[i].SetActive(true);
			}
		}

	}

}
