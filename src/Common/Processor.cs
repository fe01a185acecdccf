namespace Common {
    /// <summary>Processes items one at a time; returning true stops the iteration.</summary>
    public interface Processor<T> {
        bool Process(T item);
    }
}
