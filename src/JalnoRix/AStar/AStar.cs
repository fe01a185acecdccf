namespace JalnoRix.AStar {
    /// A graph of nodes with a one-call A* search over it.
    public class AStar<T> {
        public NodeHandle<T> Add(T item) {
            return new NodeHandle<T>(item);
        }

        public void ResolvePath(AStarPath<T> path, NodeHandle<T> start, NodeHandle<T> goal, HeuristicCostCalculator<T> heuristic, Reachability<T> reachability) {
            new AStarSearch<T>(path, start, goal, null, heuristic, reachability).Step(int.MaxValue);
        }

        // No goal to aim at, so the heuristic is not used (h = 0).
        public void ResolvePath(AStarPath<T> path, NodeHandle<T> start, GoalIdentifier<T> goal, HeuristicCostCalculator<T> heuristic) {
            new AStarSearch<T>(path, start, null, goal, heuristic, null).Step(int.MaxValue);
        }
    }
}
