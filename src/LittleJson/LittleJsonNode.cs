namespace LittleJson {
    /// <summary>
    /// A value that writes itself as JSON text.
    /// </summary>
    public interface LittleJsonNode {
        string GetJsonText();
    }
}
