using System.Collections.Generic;

namespace JalnoRix.AStar {
    /// The result of a search: whether the goal was reached and a cursor over the nodes from start to goal.
    public class AStarPath<T> {
        private readonly List<T> nodes = new List<T>();
        private int cursor;

        public bool Reachable { get; private set; }

        internal void Clear() {
            nodes.Clear();
            cursor = 0;
            Reachable = false;
        }

        internal void Set(List<T> startToGoal) {
            Clear();
            nodes.AddRange(startToGoal);
            Reachable = true;
        }

        public T GetDestination() {
            return nodes.Count > 0 ? nodes[nodes.Count - 1] : default(T);
        }

        public void RestartPath() {
            cursor = 0;
        }

        public bool HasMorePath() {
            return cursor < nodes.Count;
        }

        public T NextPath() {
            return nodes[cursor++];
        }
    }
}
