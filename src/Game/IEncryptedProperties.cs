namespace Game {
    /// <summary>
    /// The player property keys whose values are stored encrypted.
    /// </summary>
    public interface IEncryptedProperties {
        bool Contains(string propertyKey);
    }
}
