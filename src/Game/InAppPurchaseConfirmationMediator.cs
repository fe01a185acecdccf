/*
 * Bridges the view's two local signals to injected application-wide signals. A honored receipt is
 * forwarded to HonorConsumablePurchaseSignal, and the unhonored check is forwarded to
 * CheckUnhonoredPurchasesSignal. The listeners are attached in OnRegister, after injection has
 * filled the properties.
 */
using strange.extensions.mediation.impl;

namespace Game {

	public class InAppPurchaseConfirmationMediator : Mediator {

		[Inject]
		public InAppPurchaseConfirmation view { set; get; }

		[Inject]
		public HonorConsumablePurchaseSignal honorPurchaseSignal { set; get; }

		[Inject]
		public CheckUnhonoredPurchasesSignal checkUnhonoredSignal { set; get; }

		public override void OnRegister() {
			view.honoredSignal.AddListener((string receipt) => {
				honorPurchaseSignal.Dispatch(receipt);
			});

			view.checkUnhonoredPurchasesSignal.AddListener(() => {
				checkUnhonoredSignal.Dispatch();
			});
		}
	}

}
