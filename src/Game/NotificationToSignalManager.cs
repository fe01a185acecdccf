/*
 * Bridges the notification system to StrangeIoC signals. The view registers itself as a handler in
 * Awake and unregisters in OnDestroy. Between those calls it turns a RequestPlayGame notification
 * into a GameOpenedSignal dispatch.
 */
using UnityEngine;
using System;
using Common.Notification;
using strange.extensions.mediation.impl;

namespace Game {

    public class NotificationToSignalManager : View, NotificationHandler {
        [Inject]
        public GameOpenedSignal gameOpenedSignal { get; set; }

        private void Awake() {
            NotificationSystem.GetInstance().AddHandler(this);
        }

        private void OnDestroy() {
            NotificationSystem.GetInstance().RemoveHandler(this);
        }

        public String GetNotificationHandlerId() {
            return "NotificationToSignalManagerView";
        }

		public void HandleNotification(Notification notification) {
            // Any other notification id matches no case and is ignored.
            switch(notification.GetId()) {
                case "RequestPlayGame":
					gameOpenedSignal.Dispatch();
                    break;
            }
        }
        
    }

}
