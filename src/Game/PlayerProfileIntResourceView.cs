/*
 * View holding a property key and a ResourceBank. It is registered with the notification system
 * from Awake to OnDestroy. LevelLoaded raises its load signal, and LevelCompleted or LevelFailed
 * raises its save signal; the mediator turns these into property reads and writes.
 */
using UnityEngine;
using System;
using strange.extensions.mediation.impl;
using Common.Notification;
using strange.extensions.signal.impl;

namespace Game {

	public class PlayerProfileIntResourceView : View, NotificationHandler {
		[SerializeField]
		private string key;

		[SerializeField]
		private ResourceBank resourceBank;

		private Signal saveIntResourceSignal = new Signal();
		private Signal loadIntResourceSignal = new Signal();

		private void Awake() {
			// Both fields must be set in the inspector because the mediator reads them on
			// registration.
			Assertion.AssertNotEmpty(key);
			Assertion.AssertNotNull(resourceBank);

			NotificationSystem.GetInstance().AddHandler(this);
		}

		private void OnDestroy() {
			NotificationSystem.GetInstance().RemoveHandler(this);
		}





		public string Key { get { return key; } }

		public ResourceBank ResourceBank { get { return resourceBank; } }

		public String GetNotificationHandlerId() {
			// Prefixing the object name gives each instance its own id, for example
			// "Gold.PlayerProfileIntResourceView" for an object named Gold.
			return gameObject.name + ".PlayerProfileIntResourceView";
		}

		public void HandleNotification(Notification notification) {
			switch(notification.GetId()) {
				case "LevelLoaded":
					loadIntResourceSignal.Dispatch();
				break;

                case "LevelCompleted":
                case "LevelFailed":
					saveIntResourceSignal.Dispatch();
					break;
            }
        }

		public Signal SaveIntResourceSignal { 
			get { return saveIntResourceSignal; }
		}

		public Signal LoadIntResourceSignal { 
			get { return loadIntResourceSignal; }
		}

    }
}
