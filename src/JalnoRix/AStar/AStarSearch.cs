/*
 * Runs A* in resumable slices over NodeHandle graphs, keeping each node's cost, parent and closed
 * flag in Record objects found through the records dictionary. The constructor clears the output
 * path and queues the start, with its heuristic as the priority. Each Step pops the lowest f,
 * skips entries already closed and stops on the goal. Otherwise it closes the node and relaxes its
 * reachable edges. With a goal node the heuristic guides the search; with a null goal the estimate
 * is 0 and goalIdentifier decides, which turns it into a uniform-cost search.
 */
using System.Collections.Generic;

namespace JalnoRix.AStar {
    /// One search in progress (f = g + h, closed set, binary heap); its state lives here, not on the nodes.
    internal class AStarSearch<T> {
        private class Record {
            public NodeHandle<T> Node;
            public Record Parent;
            public float G;
            public bool Closed;
        }

        private readonly AStarPath<T> path;
        private readonly NodeHandle<T> goal;
        private readonly GoalIdentifier<T> goalIdentifier;
        private readonly HeuristicCostCalculator<T> heuristic;
        private readonly Reachability<T> reachability;
        private readonly Dictionary<NodeHandle<T>, Record> records = new Dictionary<NodeHandle<T>, Record>();
        /// <summary>
        /// PriorityQueue has no decrease-key, so every improvement enqueues the record again. Older
        /// entries with higher priorities stay behind, and the Closed check in Step discards them
        /// when they surface.
        /// </summary>
        private readonly PriorityQueue<Record, float> open = new PriorityQueue<Record, float>();

        public bool Done { get; private set; }

        public AStarSearch(AStarPath<T> path, NodeHandle<T> start, NodeHandle<T> goal, GoalIdentifier<T> goalIdentifier,
                HeuristicCostCalculator<T> heuristic, Reachability<T> reachability) {
            this.path = path;
            this.goal = goal;
            this.goalIdentifier = goalIdentifier;
            this.heuristic = heuristic;
            this.reachability = reachability;
            path.Clear();
            Record first = new Record { Node = start };
            records[start] = first;
            open.Enqueue(first, Estimate(start));
        }

        // Expands up to count nodes; sets Done (and fills the path) when the goal is found or the open set runs out.
        public void Step(int count) {
            while (count > 0 && !Done) {
                Record current;
                float f;
                if (!open.TryDequeue(out current, out f)) {
                    Done = true;
                    return;
                }
                if (current.Closed) {
                    continue;
                }
                // The goal is tested when it is dequeued, not when it is first reached as a
                // neighbour. This keeps the result the cheapest path whenever the heuristic never
                // overestimates.
                if (IsGoal(current.Node)) {
                    Finish(current);
                    return;
                }
                current.Closed = true;
                // Only real expansions use up count; stale pops and the final goal pop are free,
                // so Step(5) can dequeue more than five entries.
                count--;
                foreach (KeyValuePair<NodeHandle<T>, Link> edge in current.Node.Paths) {
                    NodeHandle<T> next = edge.Key;
                    if (!edge.Value.IsReachable() || (reachability != null && !reachability.IsReachable(next.Item))) {
                        continue;
                    }
                    float g = current.G + edge.Value.GetDistance();
                    Record record;
                    if (records.TryGetValue(next, out record)) {
                        // A closed record is never reopened. An equal cost also leaves the
                        // existing parent in place, so the first path found at a given cost is
                        // kept.
                        if (record.Closed || g >= record.G) {
                            continue;
                        }
                    } else {
                        record = new Record { Node = next };
                        records[next] = record;
                    }
                    record.G = g;
                    record.Parent = current;
                    // Example: current.G 2, edge distance 3, estimate 4 gives G 5 and priority 9.
                    open.Enqueue(record, g + Estimate(next));
                }
            }
        }

        private float Estimate(NodeHandle<T> node) {
            // With no goal node there is nothing to measure towards, so every node gets an
            // estimate of 0.
            return goal == null ? 0 : heuristic.ComputeCost(node.Item, goal.Item);
        }

        private bool IsGoal(NodeHandle<T> node) {
            return goal != null ? node == goal : goalIdentifier.IsGoal(node.Item);
        }

        private void Finish(Record last) {
            List<T> nodes = new List<T>();
            // The start's Parent is null, which ends the walk; the list is built goal-first, hence
            // the Reverse.
            for (Record r = last; r != null; r = r.Parent) {
                nodes.Add(r.Node.Item);
            }
            nodes.Reverse();
            path.Set(nodes);
            Done = true;
        }
    }
}
