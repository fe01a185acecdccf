namespace JalnoRix.AStar {
    /// Estimates the cost from one node to another.
    public interface HeuristicCostCalculator<T> {
        float ComputeCost(T start, T goal);
    }
}
