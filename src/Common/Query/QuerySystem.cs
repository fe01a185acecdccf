/*
 * Resolvers are registered per query id in a static dictionary; a query finds its resolver, lets
 * it write into a fresh result, and converts that value to the requested type. Queries without
 * parameters use Query<T>; with parameters, Start creates the request, the caller fills it, and
 * Complete resolves it.
 */
using System.Collections.Generic;

namespace Common.Query {
    public delegate void QueryResultResolver(IQueryRequest request, IMutableQueryResult result);

    /// <summary>Synchronous request/response by string id; one resolver per id.</summary>
    public static class QuerySystem {
        private static readonly Dictionary<string, QueryResultResolver> resolvers = new Dictionary<string, QueryResultResolver>();
        private static Request pending;

        public static void RegisterResolver(string queryId, QueryResultResolver resolver) {
            // Registering an id again replaces its resolver.
            resolvers[queryId] = resolver;
        }

        public static void RemoveResolver(string queryId) {
            resolvers.Remove(queryId);
        }

        public static T Query<T>(string queryId) {
            return Resolve<T>(new Request(queryId));
        }

        public static IQueryRequest Start(string queryId) {
            // Only one request can be pending: a second Start before Complete replaces the first.
            pending = new Request(queryId);
            return pending;
        }

        public static T Complete<T>() {
            Assertion.AssertNotNull(pending, "pending query request");
            Request request = pending;
            // Cleared before resolving, so a resolver can start and complete a query of its own.
            pending = null;
            return Resolve<T>(request);
        }

        private static T Resolve<T>(Request request) {
            QueryResultResolver resolver;
            resolvers.TryGetValue(request.queryId, out resolver);
            Assertion.AssertNotNull(resolver, "resolver of query " + request.queryId);
            Result result = new Result();
            resolver(request, result);
            // A resolver that never calls Set leaves value null, which converts to default(T),
            // such as 0 for int.
            return ParameterConversion.To<T>(result.value);
        }

        private class Request : IQueryRequest {
            public readonly string queryId;
            private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

            public Request(string queryId) {
                this.queryId = queryId;
            }

            public void AddParameter(string key, object value) {
                // Adding a key again overwrites its value.
                parameters[key] = value;
            }

            public T GetParameter<T>(string key) {
                Assertion.Assert(parameters.ContainsKey(key), "Query " + queryId + " has no parameter " + key);
                return ParameterConversion.To<T>(parameters[key]);
            }
        }

        private class Result : IMutableQueryResult {
            public object value;

            public void Set(object value) {
                this.value = value;
            }
        }
    }
}
