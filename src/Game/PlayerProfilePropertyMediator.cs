/*
 * Shows a string player property in its view. On register it reads the value named by the view's
 * key through GetPlayerPropertySignal and pushes it to the view. It repeats that whenever
 * PlayerPropertyUpdatedSignal reports the same key.
 */
using System;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace Game {

	public class PlayerProfilePropertyMediator : Mediator {
		private ResultWrapper<string> result = new ResultWrapper<string>();

		private Action<string> onPropertyUpdated;


		[Inject]
		public PlayerProfilePropertyView view { get; set; }

		[Inject]
		public GetPlayerPropertySignal getPlayerProperty { get; set; }

		[Inject]
		public PlayerPropertyUpdatedSignal playerPropertyUpdated { get; set; }

		public override void OnRegister() {
			UpdateView();

			// Stored in a field so OnRemove can pass the identical delegate to RemoveListener.
			playerPropertyUpdated.AddListener(onPropertyUpdated = (propertyKey) => {
				if (view.Key.Equals(propertyKey)) {
					UpdateView();
				}
			});
		}

		/// <summary>
		/// The updated signal outlives the view, so its listener goes with the view.
		/// </summary>
		public override void OnRemove() {
			playerPropertyUpdated.RemoveListener(onPropertyUpdated);
		}

		private void UpdateView() {
			// The command must fill result during Dispatch, since the value is read on the next
			// line.
			getPlayerProperty.Dispatch(view.Key, result);
			view.UpdateView(result.Value);
		}
	}
}
