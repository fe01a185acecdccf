/*
 * Strange IoC mediator for the tester view that dispatches the clear-purchases signal one frame
 * after registration, by way of a coroutine.
 */
using System.Collections;
using strange.extensions.mediation.impl;

namespace Game
{
	public class TesterMediator : Mediator
	{
		[Inject]
		public TesterView view { get; set; }

		[Inject]
		public ClearPurchasesSignal clearPurchases { get; set; }

		public override void OnRegister()
		{
			this.StartCoroutine(this.ClearPurchases());
		}

		private IEnumerator ClearPurchases()
		{
			yield return null;
			this.clearPurchases.Dispatch();
		}
	}
}
