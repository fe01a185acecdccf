/*
 * A strange mediator for UnibillController that relays its signals to injected application-wide
 * signals. Both the view and the two signals are injected before OnRegister runs.
 */
using Common.Notification;
using strange.extensions.mediation.impl;

namespace Game {

    public class UnibillControllerMediator : Mediator {

        [Inject]
        public UnibillController view { get; set; }

        [Inject]
        public AddConsumablePurchaseSignal addPurchaseSignal { get; set; }

        [Inject]
        public CheckUnhonoredPurchasesSignal checkUnhonoredPurchasesSignal { get; set; }

        public override void OnRegister() {
            // The shared ConsumablePurchaseData instance is forwarded as is, without a copy.
            view.onPurchaseSignal.AddListener(data => addPurchaseSignal.Dispatch(data));
            view.checkUnhonoredPurchasesSignal.AddListener(() => checkUnhonoredPurchasesSignal.Dispatch());
        }
    }
}
