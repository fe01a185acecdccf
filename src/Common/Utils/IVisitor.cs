namespace Common.Utils {
    /// <summary>Visits items of a traversal.</summary>
    public interface IVisitor<T> {
        void Visit(T item);
    }
}
