using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using strange.extensions.mediation.impl;

namespace Game {

	/// <summary>
	/// Delays tree setup by one frame, then optionally clears purchases, creates any missing tree
	/// and loads state starting from each root.
	/// </summary>
	public class ShopItemTreeMediator : Mediator {

		private const string CLEAR_PURCHASES_KEY = "ClearPurchases";

		[Inject] public ShopItemTree view { get; set; }

		[Inject] public CreateShopItemTreeIfMissingSignal createShopItemTreeIfMissing { get; set; }
		[Inject] public LoadShopItemStateSignal loadShopItemState { get; set; }
		[Inject] public ClearPurchasesSignal clearPurchases { get; set; }
		
		public override void OnRegister() {
			//Since Facebook login may or may not occur when this mediator is registered, we will delay it.
			//This does potentially screw up requesting itemNodes before loading all XMLs, but for now we're okay with this
			StartCoroutine(InitView());
		}

		private IEnumerator InitView() {
			// Waits one frame before touching the tree; queries made in that frame see nodes in
			// their XML state.
			yield return null;
			Assertion.AssertNotNull(view.NodesMap);
			
			if(GameVariablesComponent.GetInstance().GetAsBool(CLEAR_PURCHASES_KEY)) {
				// The clear is dispatched before the create and load signals, so loading starts
				// from the cleared purchases.
				clearPurchases.Dispatch();
			}

			createShopItemTreeIfMissing.Dispatch(view.NodesMap);
			foreach(var entry in view.NodesMap) {
				// A null Parent marks a root, and state loading is dispatched only for roots.
				if(entry.Value.Parent == null) {
					//This is the top-most parent
					loadShopItemState.Dispatch(entry.Value);
				}
			}
		}

	}

}
