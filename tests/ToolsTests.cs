/*
 * Tests the tool code: the input recorder's SQLite file, the transaction helper, behaviour-tree
 * tester tasks, the web redirect, the small JSON writer, localization path lookup, the wave set
 * generator GUI and the login test panel. RunUntil waits for work done off the main thread. Column
 * reads the database file directly, so results are checked as stored and not through the game's
 * own readers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using BehaviorDesigner.Runtime.Tasks;
using Common.Notification;
using Common.Query;
using Example;
using Game;
using LittleJson;
using Microsoft.Data.Sqlite;
using UnityEngine;
using Velnotra;
using Xunit;

namespace Tests {
    public class ToolsTests : World {
        /// <summary>Runs frames until the condition holds (worker threads finish between them), for 30 seconds at most.</summary>
        static void RunUntil(Func<bool> done) {
            System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done() && clock.Elapsed.TotalSeconds < 30) {
                EngineHost.Frame(Program.FRAME_TIME);
                // The sleep lets worker threads write between frames.
                Thread.Sleep(5);
            }
            // Reaching the time limit ends the loop, and this assert then turns the timeout into a
            // failure.
            Assert.True(done());
        }

        /// <summary>The first column of a query's rows; $0, $1, ... take the values.</summary>
        static List<string> Column(string path, string sql, params object[] values) {
            using SqliteConnection conn = new SqliteConnection("Data Source=" + path + ";Pooling=False");
            // With Pooling=False, closing this connection releases the file, so reads never hold
            // it open across tests.
            conn.Open();
            SqliteCommand command = conn.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; ++i) {
                // Parameters are named by position, so values[0] binds $0 and values[1] binds $1.
                command.Parameters.AddWithValue("$" + i, values[i]);
            }
            List<string> column = new List<string>();
            using SqliteDataReader reader = command.ExecuteReader();
            while (reader.Read()) {
                // Database nulls come back as null, and every other value becomes
                // invariant-culture text; for example, an integer 320 reads as "320".
                column.Add(reader.IsDBNull(0) ? null : Convert.ToString(reader.GetValue(0), CultureInfo.InvariantCulture));
            }
            return column;
        }

        [Fact]
        public void InputRecorderWritesSessionTouchPhasesAndLevelStart() {
            string path = Path.Combine(Application.persistentDataPath, ToolsScene.INPUT_RECORD_DATABASE);
            // Deleting first makes every count start from an empty file, and File.Delete does
            // nothing when the file is absent.
            File.Delete(path);
            SceneBuilder scene = new SceneBuilder();
            TitleScene.Build(scene);
            CombatScene.Level(scene);
            LevelScene.Build(scene);
            ToolsScene.Build(scene);
            scene.Load();
            // Returns the ids of all entity rows with the given name.
            Func<string, List<string>> names = name => Column(path, "SELECT id FROM entity WHERE name=$0", name);

            Run(0.1f);
            Post("RequestPlayGame");
            // The recorder writes off the main thread, so the test waits on row counts and not on
            // a fixed time.
            RunUntil(() => names("RecordSession").Count == 1);
            Program.Run("post SetCurrentLevel LevelNumber=1");
            Post("RequestLoadLevel");
            RunUntil(() => names("LevelStarted").Count == 1);
            // The press, 49 held frames and the release are expected to produce exactly 50 touch
            // events.
            EngineHost.SetMouse(10, 20, true);
            EngineHost.Frames(49, Program.FRAME_TIME);
            EngineHost.SetMouse(30, 40, false);
            RunUntil(() => names("TouchEvent").Count == 50);

            string session = names("RecordSession")[0];
            // ORDER BY sorts text, so "1" comes before "320", which comes before "Level1".
            Assert.Equal(new[] { "1", "320", "Level1" }, Column(path, "SELECT value FROM property WHERE key IN ('ScreenWidth','BuildNumber','LevelName') ORDER BY value"));
            // 51 children means the 50 touch events plus one more row, which fits the single
            // LevelStarted entity.
            Assert.Equal(51, Column(path, "SELECT id FROM entity WHERE parent_id=$0", session).Count);
            Assert.Equal(new[] { "Began", "Moved", "Ended" }, Column(path, "SELECT DISTINCT value FROM property WHERE key='TouchPhase' ORDER BY id"));
            // Only the press and release x positions appear, so the held frames record the
            // position of the press.
            Assert.Equal(new[] { "10", "30" }, Column(path, "SELECT DISTINCT value FROM property WHERE key='TouchX' ORDER BY id"));
        }

        [Fact]
        public void FailedTransactionLeavesNothingAndValuesAreStoredAsGiven() {
            string path = Path.Combine(Application.persistentDataPath, "ToolsTest.db");
            File.Delete(path);
            // A fresh database is built from the input record schema through the game's database
            // manager component.
            Database database = new Velnotra.SimpleSql.SimpleSqlDatabase(SceneBuilder.Add<GameDatabaseManager>(new GameObject("Database"),
                "databaseFile", "ToolsTest.db", "schema", Resources.Load("Data/InputRecordSchema", typeof(TextAsset))));
            // The failing body takes an entity id and then throws, and the exception reaches the
            // caller.
            Assert.Throws<InvalidOperationException>(() => VelnotraUtils.ExecuteTransaction(database, new Failing()));
            VelnotraUtils.ExecuteTransaction(database, new Saving());
            // A string with a quote comes back unchanged and a null comes back as a database null,
            // so values are stored as given.
            Assert.Equal(new[] { "it's", null }, Column(path, "SELECT value FROM property ORDER BY id"));
            // The sequence still reads 1 even though the failed transaction asked for an id before
            // it threw.
            Assert.Equal(new[] { "1" }, Column(path, "SELECT sequence_no FROM custom_sequence"));
        }

        /// <summary>
        /// A transaction body that reads the next id and then throws.
        /// </summary>
        class Failing : TransactionAdapter {
            public override void Execute(Connection conn) {
                InputRecorderUtils.GetNextEntityId(conn);
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Writes two properties for entity 1 inside one transaction.
        /// </summary>
        class Saving : TransactionAdapter {
            public override void Execute(Connection conn) {
                InputRecorderUtils.InsertProperty(conn, 1, "Quote", "it's");
                InputRecorderUtils.InsertProperty(conn, 1, "Empty", null);
            }
        }

        [Fact]
        public void TesterTasksDriveTheirEntryPoints() {
            SceneBuilder scene = new SceneBuilder();
            TitleScene.Build(scene);
            ScreensScene.Build(scene);
            ShopScene.Build(scene);
            LevelScene.Build(scene);
            // A button named WarriorDetails on the title input layer, carrying a Warrior selector,
            // gives ShowUnitDetails an object to find by name.
            GameObject selector = ScreensScene.Button("WarriorDetails", scene.Root("DefenseCamp"), 0, 0, TitleScene.TITLE_INPUT_LAYER);
            SceneBuilder.Add<UnitDetailsSelector>(selector, "unitId", "Warrior");
            scene.Load();
            IsTitleScreen isTitle = new IsTitleScreen();
            // The task is driven by hand: one OnAwake call, then OnUpdate returns Running while
            // the title is still opening and Success once it has opened.
            isTitle.OnAwake();
            Run(0.1f);
            Assert.Equal(TaskStatus.Running, isTitle.OnUpdate());
            Post("RequestPlayGame");
            Run(0.5f);
            Assert.Equal(TaskStatus.Success, isTitle.OnUpdate());

            Assert.Equal(TaskStatus.Success, new ShowUnitDetails { unitDetailGoName = "WarriorDetails" }.OnUpdate());
            Assert.Equal("ShowUnitDetails", posted[^1]);
            Post("RequestOpenShop");
            Run(0.5f);
            // Each task line names a tester task and sets its fields, and the checks look only at
            // what the task posts.
            Program.Run("task BdOpenSpellUpgrade actor=FireblastIcon");
            Assert.Contains("OpenSpellUpgradePanel", posted);
            Program.Run("task BdRequestPurchase actor=Fireblast2BuyButton");
            Assert.Contains("RequestPurchase", posted);
            // Selecting level 3 posts no fade into play, while selecting level 1 goes on to show
            // the Comics object.
            Program.Run("task BdSelectLevel levelNumber=3");
            Assert.DoesNotContain("FadeOutToGamePlayStarted", posted);
            Program.Run("task BdSelectLevel levelNumber=1");
            Assert.True(GameObject.Find("Comics").activeInHierarchy);

            Vector3 position = Vector3.zero;
            // Captures the Position parameter so the test can check that the text "3,4,0" became
            // the vector (3, 4, 0).
            NotificationSystem.GetInstance().AddHandler(new Handler("SetWorldCameraPosition", n => position = n.GetParameter<Vector3>("Position")));
            Program.Run("task BdSetWorldCameraPosition suggestedPosition=3,4,0");
            Assert.Equal(new Vector3(3, 4, 0), position);
        }

        [Fact]
        public void BuildingTesterTasksDriveTheirEntryPoints() {
            BuildingsTests.BuildScene();
            // The buildings scene runs for 1.5 s before level 1 is loaded.
            Run(1.5f);
            Program.Run("post SetCurrentLevel LevelNumber=1");
            Post("RequestLoadLevel");
            Run(0.1f);
            Post("CloseBuildStructureTutorial");
            // Index 1 picks the second empty slot under MapObjects, and the true argument includes
            // inactive slots.
            GameObject slot = GameObject.Find("MapObjects").GetComponentsInChildren<EmptySlot>(true)[1].gameObject;
            // The building tasks act on whatever is tapped, so the slot or the building on it is
            // tapped again before each task.
            System.Action tapBuilding = () => BuildingsTests.Tap(ControlsScene.WORLD, slot);

            tapBuilding();
            Program.Run("task BdTryCreateBuilding buildingSelectorName=SilverKnightBuildingSelector");
            Building building = GameObject.Find("BuildingPool").GetComponentInChildren<Building>();
            tapBuilding();
            Program.Run("task BdTryUpgrade");
            // One upgrade takes the new building to level 2.
            Assert.Equal(2, building.Level);
            tapBuilding();
            Assert.Equal(TaskStatus.Success, new BdStartSetRally().OnUpdate());
            Assert.Equal(ControlsScene.RALLY_UI_LAYER, Game.Input.InputLayerSystem.GetInstance().TopLayer());
            Vector3 far = building.transform.position + new Vector3(3, 0, 0);
            // Invariant formatting keeps dots in the coordinates under any culture, so the
            // comma-separated list splits into three numbers.
            Program.Run(FormattableString.Invariant($"task BdProcessRallyPosition rawRallyPosition={far.x},{far.y},{far.z}"));
            // A point 3 units to the right of the building is answered with SetRallyInvalid.
            Assert.Equal("SetRallyInvalid", posted[^1]);
            Program.Run("post DeactivateRallySetting");
            tapBuilding();
            Assert.Equal(TaskStatus.Success, new BdRecoverBuilding().OnUpdate());
            // Both recover calls return Success, and BuildingRecovered is among the posted ids.
            Assert.Equal(TaskStatus.Success, new BdRecoverBuilding().OnUpdate());
            Assert.Contains("BuildingRecovered", posted);
            Program.Run("task BdToggleTimeScale");
            // After the toggle, world time runs at scale 2 and PlayerTimeScale is the last id
            // posted.
            Assert.Equal(2, Common.Time.TimeReferencePool.GetInstance().Get("WorldTime").TimeScale);
            Assert.Equal("PlayerTimeScale", posted[^1]);
        }

        [Fact]
        public void WebBuildRedirectsFromUnlistedSitesAfterItsDelay() {
            SceneBuilder scene = new SceneBuilder();
            TitleScene.Build(scene);
            ToolsScene.Build(scene);
            scene.Load();
            // Nothing runs in the first 0.9 s, and exactly one external script runs within the
            // next 0.5 s.
            Run(0.9f);
            Assert.Empty(EngineHost.ExternalEvals);
            Run(0.5f);
            // GetRawConstantValue reads the private constant, and the expected script is built
            // from it.
            object store = typeof(WebSystem).GetField("GOOGLE_PLAY_URL", BindingFlags.Static | BindingFlags.NonPublic).GetRawConstantValue();
            Assert.Equal("var lowercase = window.top.location.href.toLowerCase(); if(lowercase.indexOf('games.example.org') < 0 && lowercase.indexOf('example.com') < 0) "
                + "window.top.document.location.href = '" + store + "';", Assert.Single(EngineHost.ExternalEvals));
            // After running its script once, the web system turns itself off.
            Assert.False(GameObject.Find("WebSystem").GetComponent<WebSystem>().enabled);
        }

        [Fact]
        public void LittleJsonWritesNestedMaps() {
            LittleJsonMap stats = new LittleJsonMap();
            stats.Add("speed", new LittleJsonLiteral(1.5f));
            LittleJsonMap unit = new LittleJsonMap();
            unit.Add("name", new LittleJsonLiteral("Knight"));
            unit.Add("level", new LittleJsonLiteral(2));
            // Adding a key that is already present replaces its value in place, so "level" stays
            // second and prints 3.
            unit.Add("level", new LittleJsonLiteral(3));
            unit.Add("stats", stats);
            Assert.Equal("{\"name\": \"Knight\", \"level\": 3, \"stats\": {\"speed\": 1.5}}", unit.GetJsonText());

            // Text is escaped, and numbers keep their dot whatever the culture.
            string text = "say \"hi\"\\\n";
            // The literal's output is parsed back with System.Text.Json, so the quotes, backslash
            // and newline must be escaped in a valid way.
            Assert.Equal(text, System.Text.Json.JsonDocument.Parse(new LittleJsonLiteral(text).GetJsonText()).RootElement.GetString());
            // The de-DE culture uses a comma as its decimal mark, and the output must still show a
            // dot.
            InCulture("de-DE", () => Assert.Equal("1.5", new LittleJsonLiteral(1.5f).GetJsonText()));
        }

        [Fact]
        public void LocalizationNodesAreLookedUpByPath() {
            LocalizationXMLNode hello = new LocalizationXMLNode { ["text"] = "Hello" };
            LocalizationXMLNode bye = new LocalizationXMLNode { ["text"] = "Bye" };
            LocalizationXMLNodeList lines = new LocalizationXMLNodeList { hello, bye };
            LocalizationXMLNode root = new LocalizationXMLNode { ["lines"] = lines, ["title"] = "Towers" };
            // Path steps are split on '>': a name picks an entry of a node, and a number picks an
            // item of a list.
            Assert.Equal("Bye", root.GetValue("lines>1>text"));
            Assert.Same(hello, root.GetNode("lines>0"));
            Assert.Same(lines, root.GetNodeList("lines"));
            // The title holds a plain string, and asking for its text gives that string back.
            Assert.Equal("Towers", root.GetValue("title>text"));
            // A missing key gives null instead of throwing.
            Assert.Null(root.GetValue("lines>0>missing"));
        }

        [Fact]
        public void WaveSetGeneratorRunsAGenerationAFrameAndReportsTheFittestSet() {
            // A fixed seed makes the generator's random choices repeat, so the generation count
            // and the totals stay the same from run to run.
            UnityEngine.Random.seed = 5;
            ToolsScene.Open("WaveSetGenerator");
            // The fields start empty: Start throws at the first one, which is printed, and starts nothing.
            Assert.StartsWith("exception FormatException: ", Printed(() => Program.Run("press Start")));
            Run(0.1f);
            Assert.Equal("", EngineHost.GuiText[^1]);

            // Each entry is typed as label=value, and both fields of each target pair get the same
            // value, so only exact totals of 200 and 40 can match.
            foreach (string field in new[] { "Spawn Data Count:=6", "Target Unique Count:=6", "Target Total Value:=200", "Target Total Value: -=200",
                "Target Unit Count:=40", "Target Unit Count: -=40" }) {
                Program.Run("type " + field);
            }
            Program.Run("toggle Exception Set Crab");
            Program.Run("toggle Required Set Runner");
            Program.Run("press Start");
            // One frame runs exactly one generation, and the fittest set is not found yet.
            EngineHost.Frame(Program.FRAME_TIME);
            Assert.StartsWith("Generation 1\n", EngineHost.GuiText[^1]);
            Assert.DoesNotContain("Found fittest", EngineHost.GuiText[^1]);
            // A non-numeric field leaves the running search as it was.
            Program.Run("type Target Unit Count: -=x");
            Assert.StartsWith("exception FormatException: ", Printed(() => Program.Run("press Start")));
            Run(1);
            string report = EngineHost.GuiText[^1];
            // After one more second the report stands at generation 11, with the required Runner
            // included and the excluded Crab left out.
            Assert.StartsWith("Generation 11\n", report);
            Assert.Contains("Runner: ", report);
            Assert.DoesNotContain("Crab: ", report);
            Assert.EndsWith("\nTotal Value: 200\nUnit Count: 40\nUnique Count: 6\n\nFound fittest!!!", report);
            // Only the two expected FormatExceptions were captured, and clearing them lets the
            // check in World.Dispose pass.
            Assert.All(EngineHost.Exceptions, e => Assert.IsType<FormatException>(e));
            EngineHost.Exceptions.Clear();
        }

        [Fact]
        public void FacebookPanelInitsThenOffersALoginThatEndsCancelled() {
            ToolsScene.Open("FacebookTest");
            // Before init, the login button leaves the status line empty.
            Run(0.1f);
            Assert.Equal(new[] { "Has Init: False", "Has Logged In: False", "" }, EngineHost.GuiText);
            Program.Run("press Log In");
            Assert.Equal("", EngineHost.GuiText[2]);

            Program.Run("press FB Init");
            Assert.Equal(new[] { "Has Init: True", "Has Logged In: False", "FB.Init completed: Is user logged in? False" }, EngineHost.GuiText);
            // After init, the login ends straight away as cancelled in this host.
            Program.Run("press Log In");
            Assert.Equal("User cancelled log in", EngineHost.GuiText[2]);
        }

        /// <summary>
        /// Runs the action only for notifications with the given id; every instance reports the
        /// same handler id.
        /// </summary>
        class Handler : NotificationHandler {
            private readonly string id;
            private readonly Action<Notification> handle;

            public Handler(string id, Action<Notification> handle) {
                this.id = id;
                this.handle = handle;
            }

            public string GetNotificationHandlerId() {
                return "Handler";
            }

            public void HandleNotification(Notification notification) {
                if (notification.GetId() == id) {
                    handle(notification);
                }
            }
        }
    }
}
