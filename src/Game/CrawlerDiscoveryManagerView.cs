/*
 * Bridges game notifications to the signals the mediator listens to. CrawlerManager calls
 * NotifyCrawlerCreated with a unit id, OpenLevelSelect and LevelLoaded dispatch saveDiscovery, and
 * TitleLoaded dispatches loadDiscovery. The view registers as a handler in Awake and unregisters
 * in OnDestroy, so notifications arrive only while the object exists.
 */
using Common.Notification;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Game
{
	public class CrawlerDiscoveryManagerView : View, NotificationHandler
	{
		public Signal<string> crawlerCreated = new Signal<string>();

		public Signal saveDiscovery = new Signal();

		public Signal loadDiscovery = new Signal();

		private void Awake()
		{
			NotificationSystem.GetInstance().AddHandler(this);
		}

		private void OnDestroy()
		{
			NotificationSystem.GetInstance().RemoveHandler(this);
		}

		public void NotifyCrawlerCreated(string unitId)
		{
			this.crawlerCreated.Dispatch(unitId);
		}

		public string GetNotificationHandlerId()
		{
			return "CrawlerDiscoveryManagerView";
		}

		public void HandleNotification(global::Common.Notification.Notification notification)
		{
			switch (notification.GetId())
			{
			case "OpenLevelSelect":
			case "LevelLoaded":
				this.saveDiscovery.Dispatch();
				break;
			case "TitleLoaded":
				this.loadDiscovery.Dispatch();
				break;
			}
		}
	}
}
