/*
 * Defines a serializable, inspector-filled record pairing a shop item id with the unit sprite,
 * upgrade sprite and description used to display that upgrade; code can only read its fields.
 */
using UnityEngine;

namespace Game {

	[System.Serializable]
	public class UnitUpgradeViewData {

		[SerializeField]
		private string shopItemId;

		[SerializeField]
		private string unitSpriteId;

		[SerializeField]
		private string upgradeSpriteId;

		[SerializeField]
		private string description;

		public string ShopItemId {
			get {
				return shopItemId;
			}
		}

		public string UnitSpriteId {
			get {
				return unitSpriteId;
			}
		}

		public string UpgradeSpriteId {
			get {
				return upgradeSpriteId;
			}
		}

		public string Description {
			get {
				return description;
			}
		}
	}

}
