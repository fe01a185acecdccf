using Common.Utils;

namespace Game {
    /// <summary>The set of crawler unit ids the player has met.</summary>
    public interface ICrawlerDiscovery {
        void Process(string unitId);
        void Traverse(IVisitor<string> visitor);
    }
}
