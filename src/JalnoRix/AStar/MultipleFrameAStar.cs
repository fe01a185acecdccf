/*
 * Wraps AStarSearch so that one path is resolved a few expansions at a time. StartResolvePath
 * replaces any running search, and each Update advances it by nodesPerUpdate until IsDone reports
 * true.
 */
namespace JalnoRix.AStar {
    /// An A* search spread over frames: each Update expands a fixed number of nodes.
    public class MultipleFrameAStar<T> {
        private readonly int nodesPerUpdate;
        private AStarSearch<T> search;

        public MultipleFrameAStar(int nodesPerUpdate) {
            this.nodesPerUpdate = nodesPerUpdate;
        }

        public void StartResolvePath(AStarPath<T> path, NodeHandle<T> start, NodeHandle<T> goal, HeuristicCostCalculator<T> heuristic, Reachability<T> reachability) {
            // goalIdentifier is passed as null, so goal must be a real node here.
            search = new AStarSearch<T>(path, start, goal, null, heuristic, reachability);
        }

        public void Update() {
            if (search != null) {
                search.Step(nodesPerUpdate);
            }
        }

        public bool IsDone() {
            return search == null || search.Done;
        }
    }
}
