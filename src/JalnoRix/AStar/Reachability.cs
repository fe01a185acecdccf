namespace JalnoRix.AStar {
    /// Filters the nodes a search may enter.
    public interface Reachability<T> {
        bool IsReachable(T node);
    }
}
