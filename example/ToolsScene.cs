using Game;
using UnityEngine;

namespace Example {
    /// <summary>
    /// The boot scene's tools: the input recorder with its own database, and the web build's redirect; and the tool
    /// scenes the start can open (Open): the wave set generator with the units data, the Facebook test panel.
    /// </summary>
    public static class ToolsScene {
        public const string INPUT_RECORD_DATABASE = "InputRecord.db";

        public static void Build(SceneBuilder scene) {
            GameObject recorder = scene.Root("InputRecorder");
            GameDatabaseManager database = SceneBuilder.Add<GameDatabaseManager>(recorder, "databaseFile", INPUT_RECORD_DATABASE,
                "schema", Resources.Load("Data/InputRecordSchema", typeof(TextAsset)));
            SceneBuilder.Add<InputRecorder>(recorder, "dbManager", database);
            SceneBuilder.Add<WebSystem>(scene.Root("WebSystem"), "allowedSites", new[] { "Games.example.org", "example.com" },
                "redirectDuration", 1f);
        }

        /// <summary>Loads the named tool scene beside the running ones: "WaveSetGenerator" or "FacebookTest".</summary>
        public static void Open(string name) {
            SceneBuilder scene = new SceneBuilder();
            if (name == "WaveSetGenerator") {
                SceneBuilder.Add<WaveSetGenerator>(scene.Root(name), "unitsXml", Resources.Load("Data/Units", typeof(TextAsset)));
            } else if (name == "FacebookTest") {
                SceneBuilder.Add<FacebookTest>(scene.Root(name));
            } else {
                System.Console.WriteLine("unknown scene: " + name);
            }
            scene.Load();
        }
    }
}
