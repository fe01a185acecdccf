/*
 * A lazily created singleton maps names to time references; Add creates one on first use and
 * returns the same one afterwards, Get only looks up, and timers built without a name share the
 * default reference.
 */
using System.Collections.Generic;

namespace Common.Time {
    /// <summary>The named time references, plus a default one on the engine's global time.</summary>
    public class TimeReferencePool {
        private static TimeReferencePool instance;

        private readonly Dictionary<string, TimeReference> references = new Dictionary<string, TimeReference>();
        private readonly TimeReference defaultReference = new TimeReference(true);

        public static TimeReferencePool GetInstance() {
            if (instance == null) {
                instance = new TimeReferencePool();
            }
            return instance;
        }

        public TimeReference Add(string name) {
            TimeReference reference;
            // Adding a name twice keeps the first reference.
            if (!references.TryGetValue(name, out reference)) {
                reference = new TimeReference(false);
                references[name] = reference;
            }
            return reference;
        }

        public TimeReference Get(string name) {
            TimeReference reference;
            // An unknown name gives null; CountdownTimer asserts on that, so Add must run before a
            // timer looks the name up.
            references.TryGetValue(name, out reference);
            return reference;
        }

        public TimeReference GetDefault() {
            return defaultReference;
        }
    }
}
