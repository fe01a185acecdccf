using Game;
using UnityEngine;

namespace Example {
    /// <summary>The boot scene's tools: the input recorder with its own database.</summary>
    public static class ToolsScene {
        public const string INPUT_RECORD_DATABASE = "InputRecord.db";

        public static void Build(SceneBuilder scene) {
            GameObject recorder = scene.Root("InputRecorder");
            GameDatabaseManager database = SceneBuilder.Add<GameDatabaseManager>(recorder, "databaseFile", INPUT_RECORD_DATABASE,
                "schema", Resources.Load("Data/InputRecordSchema", typeof(TextAsset)));
            SceneBuilder.Add<InputRecorder>(recorder, "dbManager", database);
        }
    }
}
