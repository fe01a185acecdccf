using System.IO;
using UnityEngine;

/// <summary>
/// Names the game's database file (kept in the persistent data folder) and the schema that makes it.
/// </summary>
public class GameDatabaseManager : MonoBehaviour {
    [SerializeField]
    private string databaseFile;

    [SerializeField]
    private TextAsset schema;

    public string DatabasePath {
        get { return Path.Combine(Application.persistentDataPath, databaseFile); }
    }

    public string Schema {
        get { return schema.text; }
    }
}
