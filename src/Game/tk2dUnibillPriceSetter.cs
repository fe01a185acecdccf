/*
 * Shows a product's localized store price, with any decimal part cut off, on a tk2d text mesh.
 * UpdatePrice asks Unibiller for the item, falls back to a placeholder when no price string
 * exists, trims it with RemoveDecimal and commits the mesh.
 */
using Common;
using UnityEngine;

namespace Game {

    public class tk2dUnibillPriceSetter : MonoBehaviour {

        [SerializeField]
        private string productId;

        [SerializeField]
        private tk2dTextMesh tk2dText;

        private void Awake() {
            Assertion.AssertNotEmpty(productId);
            Assertion.AssertNotNull(tk2dText);
        }

        public void UpdatePrice() {

            PurchasableItem item = Unibiller.GetPurchasableItemById (productId);
            Assertion.AssertNotNull(item);

            string priceString = item.localizedPriceString;

            // Price not available so put in $null indicator
            if (string.IsNullOrEmpty (priceString)) {
                // RemoveDecimal leaves this placeholder unchanged, because it has no '.' in it.
                priceString = "$null";
            }

            tk2dText.text = RemoveDecimal (priceString);
            // Commit pushes the new text to the tk2d mesh; setting text alone is not enough to
            // update it.
            tk2dText.Commit ();
        }

        private static string RemoveDecimal (string numberText) {

            // Cuts at the last '.': "$0.99" gives "$0" and "$1,234.50" gives "$1,234". A string
            // with no '.', such as "1,99 €", is returned whole.
            int decimalIndex = numberText.LastIndexOf('.');
            if (decimalIndex < 0) {
                return numberText;
            }

            return numberText.Substring (0, decimalIndex);
        }
    }
}
