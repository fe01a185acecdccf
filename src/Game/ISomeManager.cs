namespace Game {
    /// <summary>
    /// A manager of the StrangeIoC sample: it does its management when asked.
    /// </summary>
    public interface ISomeManager {
        void DoManagement();
    }
}
