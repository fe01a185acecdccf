/*
 * A serializable pair of a store product id and a soft currency value, both set in the inspector
 * and exposed read-only.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;

namespace Game {

	[Serializable]
	public class InAppItem {

		[SerializeField]
		private string productId;

		[SerializeField]
		private int softCurrencyValue;

		public string ProductId {
			get {
				return productId;
			}
		}

		public int SoftCurrencyValue {
			get {
				return softCurrencyValue;
			}
		}

	}
}
