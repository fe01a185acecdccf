namespace JalnoRix.AStar {
    /// A directed edge between two nodes: its traversal cost and whether it may be taken.
    public interface Link {
        float GetDistance();
        bool IsReachable();
    }
}
