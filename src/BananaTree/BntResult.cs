namespace BananaTree {
    /// <summary>Outcome of a node's Start/Update/FixedUpdate.</summary>
    public enum BntResult {
        SUCCESS,
        FAILED,
        RUNNING
    }
}
