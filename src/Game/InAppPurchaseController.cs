/*
 * Shows and hides the in-app purchase view when the open and close notifications arrive. It pushes
 * its input layer while the view is open and posts InAppPurchasesOpened after opening.
 */
using UnityEngine;

using Common.Notification;
using Common.Debug;
using Game.Input;

namespace Game {
	public class InAppPurchaseController : MonoBehaviour, NotificationHandler {

		[SerializeField]
		private GameObject view;

		[SerializeField]
		private string inputLayerName;

		private void Awake() {
			Assertion.AssertNotNull(view);
			Assertion.AssertNotEmpty(inputLayerName);
			// The view starts hidden, before the handler is registered.
			Hide();
			NotificationSystem.GetInstance().AddHandler(this);
		}
		
		void OnDestroy() {
			NotificationSystem.GetInstance().RemoveHandler(this);
		}

		private void Hide() {
			view.SetActive(false);
		}
		
		private void Show() {
			view.SetActive(true);
		}

		public string GetNotificationHandlerId() {
			return "InAppPurchaseController";
		}

		public void HandleNotification(Notification notification) {
			switch(notification.GetId()) {
				case "OpenInAppPurchases":
					Open();
					break;
				case "CloseInAppPurchases":
					Close();
					break;
			}
		}
		
		private void Open() {
			Show();
			InputLayerSystem.GetInstance().Push(inputLayerName);
			NotificationSystem.GetInstance().Post("InAppPurchasesOpened");
		}

		/// <summary>
		/// Close pops the layer and then hides the view, the reverse of the order Open uses.
		/// </summary>
		private void Close() {
			InputLayerSystem.GetInstance().Pop(inputLayerName);
			Hide();
		}

	}

}
