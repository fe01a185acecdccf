/*
 * Drives the purchase confirmation dialog from notifications. The processing, success, cancelled
 * and failed views share one input layer, cover and camera, which open the first time any of them
 * is needed. A success stores the resource value, product id and receipt. CloseSuccess then
 * deposits the currency, dispatches honoredSignal with the receipt, clears the stored state,
 * closes the layer and dispatches checkUnhonoredPurchasesSignal; the mediator forwards both
 * signals.
 */
using strange.extensions.signal.impl;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

using Common.Notification;
using Game.Input;

namespace Game {
	public class InAppPurchaseConfirmation : strange.extensions.mediation.impl.View, NotificationHandler {

		private const string SOFT_CURRENCY_ACTOR_DESC = "In App Purchase";

		[SerializeField]
		private GameObject sucessView;

		[SerializeField]
		private GameObject processingView;

		[SerializeField]
		private GameObject failView;

		[SerializeField]
		private string inputLayerName;

		[SerializeField]
		private Camera camera;

		[SerializeField]
		private tk2dTextMesh descriptionLabel;

		[SerializeField]
		private tk2dTextMesh failedTitle;

		[SerializeField]
		private tk2dBaseSprite itemSprite;

		[SerializeField]
		private GameObject cover;

		[SerializeField]
		private ProductSpriteMapping[] productSpriteMappingList;

		public Signal<string> honoredSignal = new Signal<string>();

		public Signal checkUnhonoredPurchasesSignal = new Signal();

		private ObscuredInt resourceValue = 0;

		private string productId = string.Empty;

		private string receipt;

		private void Awake() {
			Assertion.AssertNotNull(sucessView);
			Assertion.AssertNotEmpty(inputLayerName);
			Assertion.AssertNotNull(camera);
			Assertion.AssertNotNull(descriptionLabel);
			Assertion.AssertNotNull(failedTitle);
			Assertion.AssertNotNull(cover);
			Assertion.AssertNotNull(itemSprite);
			Assertion.Assert(productSpriteMappingList.Length > 0);

			// Everything starts hidden, so the camera and cover stay off until a notification
			// opens the layer.
			HideAll();
			NotificationSystem.GetInstance().AddHandler(this);
		}

		void OnDestroy() {
			NotificationSystem.GetInstance().RemoveHandler(this);
		}

		public string GetNotificationHandlerId() {
			return "InAppPurchaseConfirmation";
		}
		
		public void HandleNotification(Notification notification) {
			switch(notification.GetId()) {
				case "InAppPurchaseInitiated":
					OpenProcessing();
					break;
				case "StandardInAppPurchaseSuccessful":
					OpenSucess(notification);
					break;
				case "InAppPurchaseCancelled":
					OpenCancelled();
					break;
				case "InAppPurchaseFailed":
					OpenFailed();
					break;
				case "CloseInAppPurchaseConfirmation":
					CloseSuccess();
					break;
				case "CloseFailedInAppPurchase":
					CloseLayer();
					break;
			}
		}
		
		private void HideAll() {
			sucessView.SetActive(false);
			processingView.SetActive(false);
			failView.SetActive(false);
			cover.SetActive(false);
			camera.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Pushes the input layer. Callers first check IsLayerActive, so the layer is not pushed
		/// again while it is already on top.
		/// </summary>
		private void OpenLayer() {
			InputLayerSystem.GetInstance().Push(inputLayerName);
			cover.SetActive(true);
			camera.gameObject.SetActive(true);
		}
		
		private void OpenProcessing() {
			if (!IsLayerActive()) {
				OpenLayer ();
			}
			processingView.SetActive(true);
		}
		
		private void OpenSucess(Notification notification) {
			// A non-empty receipt means an earlier success has not been confirmed yet, and any
			// further success is dropped until CloseSuccess clears it.
			if (!string.IsNullOrEmpty(receipt)) {
				return;
			}
			if (!IsLayerActive()) {
				OpenLayer ();
			}
			resourceValue = notification.GetParameter <ObscuredInt>("ResourceValue");
			productId = notification.GetParameter<string>("ProductId");
			Assertion.AssertNotEmpty(productId);
			receipt = notification.GetParameter<string>("Receipt");
			Assertion.AssertNotEmpty(receipt);
			string description = notification.GetParameter<string>("ItemDescription");
			descriptionLabel.SetText(description);
			itemSprite.SetSprite(ResolveSpriteId(productId));
			sucessView.SetActive(true);
			processingView.SetActive(false);
			failView.SetActive(false);
		}

		/// <summary>
		/// A linear scan where the first matching product id wins. If nothing matches, an assertion
		/// fires and null is returned.
		/// </summary>
		private string ResolveSpriteId(string productId) {
			for (int i = 0; i < productSpriteMappingList.Length; i++) {
				if (productId.Equals(productSpriteMappingList[i].ProductId)) {
					return productSpriteMappingList[i].SpriteId;
				}
			}
			Assertion.Assert (false, "Can't resolve sprite for product " + productId);
			return null;
		}

		/// <summary>
		/// Only the top of the layer stack is compared, so if another layer has been pushed above
		/// this one, the next open pushes this layer again.
		/// </summary>
		private bool IsLayerActive() {
			return inputLayerName.Equals(InputLayerSystem.GetInstance().TopLayer());		
		}
		
		private void OpenCancelled() {
			if (!IsLayerActive()) {
				OpenLayer ();
			}
			failedTitle.text = "Purchase Cancelled";
			failedTitle.Commit();
			sucessView.SetActive(false);
			processingView.SetActive(false);
			failView.SetActive(true);
		}
		
		private void OpenFailed() {
			if (!IsLayerActive()) {
				OpenLayer ();
			}
			failedTitle.text = "Purchase Failed";
			failedTitle.Commit();
			sucessView.SetActive(false);
			processingView.SetActive(false);
			failView.SetActive(true);
		}

		private void CloseSuccess() {
			NotificationInstance notification = NotificationSystem.GetInstance().Start("DepositSoftCurrency");
			notification.AddParameter("ResourceValue", resourceValue);
			// Example: on Android with product id "coins", this builds "In App
			// Purchase.Android.coins".
			notification.AddParameter("ActorDescription", SOFT_CURRENCY_ACTOR_DESC + "." + Application.platform.ToString() + "." + productId);
			NotificationSystem.GetInstance().Post (notification);
			// The receipt must be dispatched before it is cleared a few lines below, or listeners
			// would receive null.
			honoredSignal.Dispatch(receipt);
			resourceValue = 0;
			productId = string.Empty;
			receipt = null;
			NotificationSystem.GetInstance().Post("InAppPurchaseConfirmed");
			CloseLayer();
			// Dispatched after the state is cleared and the layer is closed, so any success that
			// follows is accepted by OpenSucess.
			checkUnhonoredPurchasesSignal.Dispatch();
		}
		
		/// <summary>
		/// Closing a failed or cancelled purchase comes straight here, so no currency is deposited.
		/// </summary>
		private void CloseLayer() {
			HideAll();
			InputLayerSystem.GetInstance().Pop(inputLayerName);		
		}
	}

}
