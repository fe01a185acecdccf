using Common.Utils;

namespace Game {
    /// <summary>
    /// Encrypts a property value tied to its key, in the packing of ConsumablePurchaseUtils.
    /// </summary>
    public static class PlayerProfilePropertyUtils {
        public static string Encrypt(IEncryption encryption, string raw, string key) {
            return ConsumablePurchaseUtils.Encrypt(encryption, raw, key);
        }

        public static string Decrypt(IEncryption encryption, string encrypted, string key) {
            return ConsumablePurchaseUtils.Decrypt(encryption, encrypted, key);
        }
    }
}
