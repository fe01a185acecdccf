/*
 * Reads and writes profile values by string key and exposes all entries as an array.
 */
namespace Game {
    /// <summary>The profile's key/value entries.</summary>
    public interface IPlayerProfilePropertyEntries {
        PlayerProfileProperty[] Entries { get; }
        string GetValue(string key);
        void SetValue(string key, string value);
    }
}
