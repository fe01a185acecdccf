namespace Common.Query {
    /// <summary>A query's named parameters, filled by the asker and read by the resolver.</summary>
    public interface IQueryRequest {
        void AddParameter(string key, object value);

        T GetParameter<T>(string key);
    }
}
