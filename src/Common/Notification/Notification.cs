/*
 * Read side of a notification: an id fixed at construction and a parameter dictionary that
 * subclasses fill; handlers read parameters by key, optionally converted to a type.
 */
using System.Collections.Generic;

namespace Common.Notification {
    /// <summary>A posted notification as its handlers see it: an id and named parameters.</summary>
    public class Notification {
        private readonly string id;
        protected readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        protected Notification(string id) {
            this.id = id;
        }

        public string GetId() {
            return id;
        }

        public bool HasParameter(string key) {
            return parameters.ContainsKey(key);
        }

        public object GetParameter(string key) {
            Assertion.Assert(parameters.ContainsKey(key), "Notification " + id + " has no parameter " + key);
            // If the assertion lets execution go on, the indexer throws KeyNotFoundException.
            return parameters[key];
        }

        public T GetParameter<T>(string key) {
            // Goes through ParameterConversion, so a stored long read as int works and a null
            // value yields default(T).
            return ParameterConversion.To<T>(GetParameter(key));
        }
    }
}
