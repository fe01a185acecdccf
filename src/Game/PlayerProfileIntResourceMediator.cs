/*
 * Keeps a view's ResourceBank in step with the int player property named by the view's key. On
 * register it loads the value. It reloads when PlayerPropertyUpdatedSignal names that key or when
 * the view raises its load signal. When the view raises its save signal, it writes the bank's
 * count back through SetIntPlayerPropertySignal.
 */
using System;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace Game {

	public class PlayerProfileIntResourceMediator : Mediator {
        [Inject]
        public PlayerProfileIntResourceView view { get; set; }

        [Inject]
        public GetIntPlayerPropertySignal getIntProperty { get; set; }

		[Inject]
		public SetIntPlayerPropertySignal setIntProperty { get; set; }

		[Inject]
		public PlayerPropertyUpdatedSignal playerPropertyUpdated { get; set; }

		private ResultWrapper<int> result = new ResultWrapper<int>();

		private Action<string> onPropertyUpdated;

		public override void OnRegister() {
			UpdateResourceBank();

			// The lambda is kept in a field so OnRemove can remove exactly this delegate.
			playerPropertyUpdated.AddListener(onPropertyUpdated = (key) => {
				if (view.Key.Equals(key)) {
					UpdateResourceBank();
				}
			});

			view.SaveIntResourceSignal.AddListener(() => {
				setIntProperty.Dispatch(view.Key, view.ResourceBank.ResourceCount);
            });

			view.LoadIntResourceSignal.AddListener(UpdateResourceBank);
		}

		/// <summary>
		/// The updated signal outlives the view, so its listener goes with the view.
		/// </summary>
		public override void OnRemove() {
			playerPropertyUpdated.RemoveListener(onPropertyUpdated);
		}

		private void UpdateResourceBank() {
			// result is read right after Dispatch, so the bound get command must fill it
			// synchronously.
			getIntProperty.Dispatch(view.Key, result);
			// Clearing before depositing replaces the old amount rather than adding the loaded
			// value to it.
			view.ResourceBank.Clear();
			view.ResourceBank.Deposit(result.Value);
		}
	}
}
