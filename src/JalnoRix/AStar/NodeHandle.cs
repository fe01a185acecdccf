using System.Collections.Generic;

namespace JalnoRix.AStar {
    /// A graph node holding its item and its outgoing links.
    public class NodeHandle<T> {
        internal readonly T Item;
        internal readonly List<KeyValuePair<NodeHandle<T>, Link>> Paths = new List<KeyValuePair<NodeHandle<T>, Link>>();

        internal NodeHandle(T item) {
            Item = item;
        }

        public void AddPath(NodeHandle<T> to, Link link) {
            Paths.Add(new KeyValuePair<NodeHandle<T>, Link>(to, link));
        }
    }
}
