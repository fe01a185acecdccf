/*
 * Records each unit id the first time it is processed and posts NewCrawlerDiscovered with that id
 * only on that first sight. The dictionary's byte value is always 0, so the map works as a set
 * that Traverse hands to a visitor.
 */
using System.Collections.Generic;
using Common.Notification;
using Common.Utils;

namespace Game
{
	public class CrawlerDiscovery : ICrawlerDiscovery
	{
		private Dictionary<string, byte> discoveredMap;

		public CrawlerDiscovery()
		{
			this.discoveredMap = new Dictionary<string, byte>();
		}

		public void Process(string unitId)
		{
			if (this.discoveredMap.ContainsKey(unitId))
			{
				return;
			}
			this.discoveredMap[unitId] = 0;
			NotificationInstance notificationInstance = NotificationSystem.GetInstance().Start("NewCrawlerDiscovered");
			notificationInstance.AddParameter("UnitId", unitId);
			NotificationSystem.GetInstance().Post(notificationInstance);
		}

		public void Traverse(IVisitor<string> visitor)
		{
			foreach (KeyValuePair<string, byte> current in this.discoveredMap)
			{
				visitor.Visit(current.Key);
			}
		}
	}
}
