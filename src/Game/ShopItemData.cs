/*
 * Holds immutable data parsed from a shop item XML node: id, description, price and a notification
 * template. NotificationData collects the Param children of a Notification element as id/value
 * string pairs. AddParameters later copies them, in XML order, onto a NotificationInstance, so
 * each use of the item can post the same configured notification.
 */
using UnityEngine;

using Velrivex.Xml;
using Common.Utils;
using Common.Notification;

using CodeStage.AntiCheat.ObscuredTypes;

namespace Game {
	//The data structure equivalent of the XML counterpart
	//Once parsed, the data should be final, thus there's no setter methods
	public class NotificationData {

		private readonly string id;
		private readonly SimpleList<NotificationParameterData> parameters;

		public NotificationData(AgXmlNode notifNode) {
			this.id = notifNode.GetAttribute("id");

			this.parameters = new SimpleList<NotificationParameterData>();
			int childrenCount = notifNode.Children.Count;
			for(int i = 0; i < childrenCount; i++) {
				AgXmlNode childNode = notifNode.Children[i];
				// Children with any other tag are skipped; tag matching is exact and
				// case-sensitive.
				if(childNode.TagName.Equals("Param")) {
					string childId = childNode.GetAttribute("id");
					string value = childNode.GetAttribute("value");

					this.parameters.Add(new NotificationParameterData(childId, value));
				}
			}
		}

		public string Id {
			get {
				return id;
			}
		}

		public void AddParameters(NotificationInstance notif) {
			for(int i = 0; i < parameters.Count; i++) {
				notif.AddParameter(parameters[i].Id, parameters[i].Value);
			}
		}

	}

	public class NotificationParameterData {

		private readonly string id;
		private readonly string value;

		public NotificationParameterData(string id, string value) {
			this.id = id;
			this.value = value;
		}

		public string Id {
			get {
				return id;
			}
		}

		public string Value {
			get {
				return value;
			}
		}

	}

	public class ShopItemData {

		private readonly string id;
		private readonly string description;
		/// <summary>
		/// Held as an anti-cheat ObscuredInt so the value is not stored plainly in memory; the
		/// Price getter converts it back to int implicitly.
		/// </summary>
		private readonly ObscuredInt price;
		private readonly NotificationData notifData;

		//Assumes XML format to follow what is specified in "ShopItems.xml" located in /Resources/Xml/
		public ShopItemData(AgXmlNode shopItemNode) {
			this.id = shopItemNode.GetAttribute("id");
			this.description = shopItemNode.GetAttribute("description");
			this.price = shopItemNode.GetAttributeAsInt("price");
			// Only the first Notification child is used; any later ones are ignored.
			this.notifData = new NotificationData(shopItemNode.FindFirstNodeInChildren("Notification"));
		}

		public string Id {
			get {
				return id;
			}
		}

		public string Description {
			get {
				return description;
			}
		}

		public int Price {
			get {
				return price;
			}
		}

		public NotificationData NotifData {
			get {
				return notifData;
			}
		}

	}
}
