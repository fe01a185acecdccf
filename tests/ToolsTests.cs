using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Common.Query;
using Example;
using UnityEngine;
using Velnotra;
using Xunit;

namespace Tests {
    public class ToolsTests : World {
        /// <summary>Runs frames until the condition holds (worker threads finish between them).</summary>
        static void RunUntil(Func<bool> done) {
            for (int i = 0; i < 500 && !done(); ++i) {
                EngineHost.Frame(Program.FRAME_TIME);
                Thread.Sleep(5);
            }
            Assert.True(done());
        }

        static List<string> Column(string path, string sql) {
            Connection conn = new Connection(path);
            conn.Open();
            QueryReader reader = conn.ExecuteQuery(sql);
            List<string> values = new List<string>();
            while (reader.Read()) {
                values.Add(reader.GetString(0));
            }
            conn.Close();
            return values;
        }

        [Fact]
        public void InputRecorderWritesSessionTouchPhasesAndLevelStart() {
            // The level scene is not built here: the title scene runs, and the test posts LevelStarted as a level would.
            string path = Path.Combine(Application.persistentDataPath, ToolsScene.INPUT_RECORD_DATABASE);
            File.Delete(path);
            SceneBuilder scene = new SceneBuilder();
            TitleScene.Build(scene);
            ToolsScene.Build(scene);
            scene.Load();
            QuerySystem.RegisterResolver("GetCurrentLevel", (request, result) => result.Set("Level1"));
            Func<string, List<string>> names = name => Column(path, "SELECT id FROM entity WHERE name='" + name + "'");

            Post("RequestPlayGame");
            RunUntil(() => names("RecordSession").Count == 1);
            EngineHost.SetMouse(10, 20, true);
            EngineHost.Frames(49, Program.FRAME_TIME);
            EngineHost.SetMouse(30, 40, false);
            RunUntil(() => names("TouchEvent").Count == 50);
            Post("LevelStarted");
            RunUntil(() => names("LevelStarted").Count == 1);

            string session = names("RecordSession")[0];
            Assert.Equal(new[] { "1", "320", "Level1" }, Column(path, "SELECT value FROM property WHERE key IN ('ScreenWidth','BuildNumber','LevelName') ORDER BY value"));
            Assert.Equal(51, Column(path, "SELECT id FROM entity WHERE parent_id=" + session).Count);
            Assert.Equal(new[] { "Began", "Moved", "Ended" }, Column(path, "SELECT DISTINCT value FROM property WHERE key='TouchPhase' ORDER BY id"));
            Assert.Equal(new[] { "10", "30" }, Column(path, "SELECT DISTINCT value FROM property WHERE key='TouchX' ORDER BY id"));
        }
    }
}
