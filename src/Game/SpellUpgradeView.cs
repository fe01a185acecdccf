/*
 * Provides an inspector-filled lookup table that SpellUpgradeViewDataPool searches to map a spell
 * id to its icon sprite name.
 */
using UnityEngine;

namespace Game {

	[System.Serializable]
	public class SpellUpgradeViewData {

		[SerializeField]
		private string spellId;

		[SerializeField]
		private string iconSprite;

		public string SpellId {
			get {
				return spellId;
			}
		}

		public string IconSprite {
			get {
				return iconSprite;
			}
		}

	}

	public class SpellUpgradeViewDataPool : MonoBehaviour {

		[SerializeField]
		private SpellUpgradeViewData[] dataList;

		void Awake() {
			Assertion.Assert(dataList.Length > 0);
		}

		/// <summary>
		/// Linear search in which the first entry with a matching id wins; an unknown id asserts
		/// and returns null.
		/// </summary>
		public SpellUpgradeViewData GetData(string spellId) {
			for(int i = 0; i < dataList.Length; i++) {
				if(dataList[i].SpellId.Equals(spellId)) {
					return dataList[i];
				}
			}
			Assertion.Assert(false, "Can't find data for spell " + spellId);
			return null;
		}
		
	}

}
