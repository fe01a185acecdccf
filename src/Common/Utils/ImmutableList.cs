/*
 * Copies the given list at construction and exposes only count, indexing and enumeration.
 */
using System.Collections;
using System.Collections.Generic;

namespace Common.Utils {
    /// <summary>A read-only copy of a list.</summary>
    public class ImmutableList<T> : IEnumerable<T> {
        private readonly List<T> items;

        public ImmutableList(List<T> source) {
            // Later changes to the source list don't show here; the items themselves are not
            // copied, so mutable items stay shared.
            items = new List<T>(source);
        }

        public int Count {
            get { return items.Count; }
        }

        public T this[int index] {
            // An index outside 0 to Count-1 throws ArgumentOutOfRangeException.
            get { return items[index]; }
        }

        public IEnumerator<T> GetEnumerator() {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return items.GetEnumerator();
        }
    }
}
