/*
 * Wraps a List<T> with add, remove, lookup and a visitor traversal.
 */
using System.Collections.Generic;

namespace Common.Utils {
    /// <summary>A light list.</summary>
    public class SimpleList<T> {
        public delegate void Visitor(T item);

        private readonly List<T> items = new List<T>();

        public int Count {
            get { return items.Count; }
        }

        public T this[int index] {
            get { return items[index]; }
        }

        public void Add(T item) {
            items.Add(item);
        }

        public void Remove(T item) {
            // Removes only the first equal item and does nothing if none matches.
            items.Remove(item);
        }

        public void RemoveAt(int index) {
            items.RemoveAt(index);
        }

        public void Clear() {
            items.Clear();
        }

        public bool Contains(T item) {
            return items.Contains(item);
        }

        public bool IsEmpty() {
            return items.Count == 0;
        }

        public void TraverseItems(Visitor visitor) {
            // Count is re-read each pass, so items the visitor adds are visited too; removing
            // during traversal shifts indices and can skip an item.
            for (int i = 0; i < items.Count; i++) {
                visitor(items[i]);
            }
        }

        /// <summary>
        /// Returning the struct enumerator lets foreach run without allocating.
        /// </summary>
        public List<T>.Enumerator GetEnumerator() {
            return items.GetEnumerator();
        }
    }
}
