/*
 * Holds a product id and receipt pair. Set overwrites both together, and the read-only properties
 * return whatever was last set, or null before any Set.
 */
namespace Game {
    public class ConsumablePurchaseData
    {
        private string productId;
        private string receipt;



        public void Set(string productId, string receipt)
        {
            this.productId = productId;
            this.receipt = receipt;
        }



        public string ProductId { get { return productId; } }
        public string Receipt { get { return receipt; } }

    }

}
