namespace JalnoRix.AStar {
    /// Accepts the node a goal-less search stops at.
    public interface GoalIdentifier<T> {
        bool IsGoal(T node);
    }
}
