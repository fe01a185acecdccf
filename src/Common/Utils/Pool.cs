using System.Collections.Generic;

namespace Common.Utils {
    /// <summary>Recycles instances: Request reuses a returned one or makes a new one.</summary>
    public class Pool<T> where T : new() {
        private readonly Stack<T> free = new Stack<T>();

        public T Request() {
            return free.Count > 0 ? free.Pop() : new T();
        }

        public void Return(T item) {
            free.Push(item);
        }
    }
}
