namespace Common.Query {
    /// <summary>Where a resolver puts its answer.</summary>
    public interface IMutableQueryResult {
        void Set(object value);
    }
}
