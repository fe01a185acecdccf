using Common.Utils;

namespace Game {
    /// <summary>
    /// Encrypts a shop item's state tied to its text id, in the packing of ConsumablePurchaseUtils.
    /// </summary>
    public static class ShopItemTreeUtils {
        public static string EncryptState(IEncryption encryption, string state, string itemTextId) {
            return ConsumablePurchaseUtils.Encrypt(encryption, state, itemTextId);
        }

        public static string DecryptState(IEncryption encryption, string encrypted, string itemTextId) {
            return ConsumablePurchaseUtils.Decrypt(encryption, encrypted, itemTextId);
        }
    }
}
