namespace Common.Utils {
    /// <summary>Encrypts and decrypts stored strings.</summary>
    public interface IEncryption {
        string Encrypt(string plain);

        bool TryDecrypt(string encrypted, out string plain);
    }
}
