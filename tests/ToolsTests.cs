using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Common.Notification;
using Common.Query;
using Example;
using Game;
using LittleJson;
using UnityEngine;
using UnityThreading;
using Velnotra;
using strange.extensions.context.impl;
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
            string path = Path.Combine(Application.persistentDataPath, ToolsScene.INPUT_RECORD_DATABASE);
            File.Delete(path);
            SceneBuilder scene = new SceneBuilder();
            TitleScene.Build(scene);
            CombatScene.Level(scene);
            LevelScene.Build(scene);
            ToolsScene.Build(scene);
            scene.Load();
            Func<string, List<string>> names = name => Column(path, "SELECT id FROM entity WHERE name='" + name + "'");

            Run(0.1f);
            Post("RequestPlayGame");
            RunUntil(() => names("RecordSession").Count == 1);
            Program.Run("post SetCurrentLevel LevelNumber=1");
            Post("RequestLoadLevel");
            RunUntil(() => names("LevelStarted").Count == 1);
            EngineHost.SetMouse(10, 20, true);
            EngineHost.Frames(49, Program.FRAME_TIME);
            EngineHost.SetMouse(30, 40, false);
            RunUntil(() => names("TouchEvent").Count == 50);

            string session = names("RecordSession")[0];
            Assert.Equal(new[] { "1", "320", "Level1" }, Column(path, "SELECT value FROM property WHERE key IN ('ScreenWidth','BuildNumber','LevelName') ORDER BY value"));
            Assert.Equal(51, Column(path, "SELECT id FROM entity WHERE parent_id=" + session).Count);
            Assert.Equal(new[] { "Began", "Moved", "Ended" }, Column(path, "SELECT DISTINCT value FROM property WHERE key='TouchPhase' ORDER BY id"));
            Assert.Equal(new[] { "10", "30" }, Column(path, "SELECT DISTINCT value FROM property WHERE key='TouchX' ORDER BY id"));
        }

        [Fact]
        public void FailedTransactionLeavesNothingAndValuesAreStoredAsGiven() {
            string path = Path.Combine(Application.persistentDataPath, "ToolsTest.db");
            File.Delete(path);
            Database database = new Velnotra.SimpleSql.SimpleSqlDatabase(SceneBuilder.Add<GameDatabaseManager>(new GameObject("Database"),
                "databaseFile", "ToolsTest.db", "schema", Resources.Load("Data/InputRecordSchema", typeof(TextAsset))));
            Assert.Throws<InvalidOperationException>(() => VelnotraUtils.ExecuteTransaction(database, new Failing()));
            VelnotraUtils.ExecuteTransaction(database, new Saving());
            Assert.Equal(new[] { "it's", null }, Column(path, "SELECT value FROM property ORDER BY id"));
            Assert.Equal(new[] { "1" }, Column(path, "SELECT sequence_no FROM custom_sequence"));
        }

        class Failing : TransactionAdapter {
            public override void Execute(Connection conn) {
                InputRecorderUtils.GetNextEntityId(conn);
                throw new InvalidOperationException();
            }
        }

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
            GameObject selector = ScreensScene.Button("WarriorDetails", scene.Root("DefenseCamp"), 0, 0, TitleScene.TITLE_INPUT_LAYER);
            SceneBuilder.Add<UnitDetailsSelector>(selector, "unitId", "Warrior");
            scene.Load();
            IsTitleScreen isTitle = new IsTitleScreen();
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
            Assert.Equal(TaskStatus.Success, new BdOpenSpellUpgrade { actor = new SharedTransform { Value = GameObject.Find("FireblastIcon").transform } }.OnUpdate());
            Assert.Equal("OpenSpellUpgradePanel", posted[^1]);
            Assert.Equal(TaskStatus.Success, new BdRequestPurchase { actor = new SharedGameObject { Value = GameObject.Find("Fireblast2BuyButton") } }.OnUpdate());
            Assert.Contains("RequestPurchase", posted);
            Assert.Equal(TaskStatus.Success, new BdSelectLevel { levelNumber = new SharedInt { Value = 1 } }.OnUpdate());
            Assert.True(GameObject.Find("Comics").activeInHierarchy);

            Vector3 position = Vector3.zero;
            NotificationSystem.GetInstance().AddHandler(new Handler("SetWorldCameraPosition", n => position = n.GetParameter<Vector3>("Position")));
            BdSetWorldCameraPosition move = new BdSetWorldCameraPosition { suggestedPosition = new SharedVector3 { Value = new Vector3(3, 4, 0) } };
            Assert.Equal(TaskStatus.Success, move.OnUpdate());
            Assert.Equal(new Vector3(3, 4, 0), position);
        }

        [Fact]
        public void BuildingTesterTasksDriveTheirEntryPoints() {
            BuildingsTests.BuildScene();
            Run(1.5f);
            Program.Run("post UnlockBuilding BuildingId=SilverKnightBuilding ShowPrompt=false");
            Program.Run("post SetCurrentLevel LevelNumber=1");
            Post("RequestLoadLevel");
            Run(0.1f);
            Post("CloseBuildStructureTutorial");
            GameObject slot = GameObject.Find("MapObjects").GetComponentsInChildren<EmptySlot>(true)[1].gameObject;
            System.Action tapBuilding = () => {
                Vector3 p = ScreensScene.ScreenPoint(ControlsScene.WORLD, slot);
                Program.Run("tap " + p.x + " " + p.y);
            };

            tapBuilding();
            Assert.Equal(TaskStatus.Success, new BdTryCreateBuilding { buildingSelectorName = new SharedString { Value = "SilverKnightBuildingSelector" } }.OnUpdate());
            Building building = GameObject.Find("BuildingPool").GetComponentInChildren<Building>();
            tapBuilding();
            Assert.Equal(TaskStatus.Success, new BdTryUpgrade().OnUpdate());
            Assert.Equal(2, building.Level);
            tapBuilding();
            Assert.Equal(TaskStatus.Success, new BdStartSetRally().OnUpdate());
            Assert.Equal(ControlsScene.RALLY_UI_LAYER, Game.Input.InputLayerSystem.GetInstance().TopLayer());
            Assert.Equal(TaskStatus.Success, new BdProcessRallyPosition { rawRallyPosition = new SharedVector3 { Value = building.transform.position + new Vector3(3, 0, 0) } }.OnUpdate());
            Assert.Equal("SetRallyInvalid", posted[^1]);
            Program.Run("post DeactivateRallySetting");
            tapBuilding();
            Assert.Equal(TaskStatus.Success, new BdRecoverBuilding().OnUpdate());
            Assert.Equal(TaskStatus.Success, new BdRecoverBuilding().OnUpdate());
            Assert.Contains("BuildingRecovered", posted);
            Assert.Equal(TaskStatus.Success, new BdToggleTimeScale().OnUpdate());
            Assert.Equal(2, Common.Time.TimeReferencePool.GetInstance().Get("WorldTime").TimeScale);
            Assert.Equal("PlayerTimeScale", posted[^1]);
        }

        [Fact]
        public void WebBuildRedirectsFromUnlistedSitesAfterItsDelay() {
            SceneBuilder scene = new SceneBuilder();
            TitleScene.Build(scene);
            WebSystem web = SceneBuilder.Add<WebSystem>(scene.Root("WebSystem"), "allowedSites", new[] { "Kongregate.com", "norvoro.com" }, "redirectDuration", 1f);
            scene.Load();
            Run(0.9f);
            Assert.Empty(EngineHost.ExternalEvals);
            Run(0.5f);
            Assert.Equal("var lowercase = window.top.location.href.toLowerCase(); if(lowercase.indexOf('kongregate.com') < 0 && lowercase.indexOf('norvoro.com') < 0) "
                + "window.top.document.location.href = 'https://play.google.com/store/apps/details?id=com.norvoro.tarsier';", Assert.Single(EngineHost.ExternalEvals));
            Assert.False(web.enabled);
        }

        [Fact]
        public void LittleJsonWritesNestedMaps() {
            LittleJsonMap stats = new LittleJsonMap();
            stats.Add("speed", new LittleJsonLiteral(1.5f));
            LittleJsonMap unit = new LittleJsonMap();
            unit.Add("name", new LittleJsonLiteral("Tarsier"));
            unit.Add("level", new LittleJsonLiteral(2));
            unit.Add("level", new LittleJsonLiteral(3));
            unit.Add("stats", stats);
            Assert.Equal("{\"name\": \"Tarsier\", \"level\": 3, \"stats\": {\"speed\": 1.5}}", unit.GetJsonText());
        }

        [Fact]
        public void ThreadRunsItsWorkThenHandsATaskBackToTheFrameLoop() {
            int main = Environment.CurrentManagedThreadId;
            List<string> ran = new List<string>();
            UnityThreading.Task back = new UnityThreading.Task(() => ran.Add("task on main " + (Environment.CurrentManagedThreadId == main)));
            EnumeratableActionThread thread = new EnumeratableActionThread(self => Routine(ran, main, back));
            RunUntil(() => !thread.IsAlive);
            Assert.Equal(new[] { "worker on main False", "task on main True", "task ended True" }, ran);
        }

        static IEnumerator Routine(List<string> ran, int main, TaskBase back) {
            ran.Add("worker on main " + (Environment.CurrentManagedThreadId == main));
            yield return back;
            ran.Add("task ended " + back.HasEnded);
        }

        [Fact]
        public void LocalizationNodesAreLookedUpByPath() {
            LocalizationXMLNode hello = new LocalizationXMLNode { ["text"] = "Hello" };
            LocalizationXMLNode bye = new LocalizationXMLNode { ["text"] = "Bye" };
            LocalizationXMLNodeList lines = new LocalizationXMLNodeList { hello, bye };
            LocalizationXMLNode root = new LocalizationXMLNode { ["lines"] = lines, ["title"] = "Tarsier" };
            Assert.Equal("Bye", root.GetValue("lines>1>text"));
            Assert.Same(hello, root.GetNode("lines>0"));
            Assert.Same(lines, root.GetNodeList("lines"));
            Assert.Equal("Tarsier", root.GetValue("title>text"));
            Assert.Null(root.GetValue("lines>0>missing"));
        }

        [Fact]
        public void WaveSetGeneratorRunsAGenerationAFrameAndReportsTheFittestSet() {
            UnityEngine.Random.seed = 5;
            SceneBuilder scene = new SceneBuilder();
            WaveSetGenerator generator = SceneBuilder.Add<WaveSetGenerator>(scene.Root("WaveSetGenerator"), "unitsXml", Resources.Load("Data/Units", typeof(TextAsset)));
            scene.Load();
            // The fields start empty: Start throws at the first one, which is printed, and starts nothing.
            EngineHost.PressButton("Start");
            Assert.StartsWith("exception FormatException: ", Printed(() => EngineHost.Frame(Program.FRAME_TIME)));
            Run(0.1f);
            Assert.Equal("", EngineHost.GuiText[^1]);

            string[] typed = { "spawnDataCountRaw", "6", "targetUniqueCountRaw", "6", "startUnitCountRaw", "40", "endUnitCountRaw", "40",
                "startTotalValueRaw", "200", "endTotalValueRaw", "200" };
            for (int i = 0; i < typed.Length; i += 2) {
                EngineHost.SetField(generator, typed[i], typed[i + 1]);
            }
            EngineHost.PressButton("Start");
            EngineHost.Frames(2, Program.FRAME_TIME);
            Assert.StartsWith("Generation 1\n", EngineHost.GuiText[^1]);
            Assert.DoesNotContain("Found fittest", EngineHost.GuiText[^1]);
            // A non-numeric field leaves the running search as it was.
            EngineHost.SetField(generator, "endUnitCountRaw", "x");
            EngineHost.PressButton("Start");
            Assert.StartsWith("exception FormatException: ", Printed(() => EngineHost.Frame(Program.FRAME_TIME)));
            Run(0.2f);
            string report = EngineHost.GuiText[^1];
            Assert.StartsWith("Generation 3\n", report);
            Assert.EndsWith("\nTotal Value: 200\nUnit Count: 40\nUnique Count: 6\n\nFound fittest!!!", report);
        }

        [Fact]
        public void FacebookPanelInitsThenOffersALoginThatEndsCancelled() {
            SceneBuilder scene = new SceneBuilder();
            SceneBuilder.Add<FacebookTest>(scene.Root("FacebookTest"));
            scene.Load();
            Run(0.1f);
            Assert.Equal(new[] { "Has Init: False", "Has Logged In: False", "" }, EngineHost.GuiText);
            EngineHost.PressButton("Log In");
            Run(0.1f);
            Assert.Equal("", EngineHost.GuiText[2]);

            EngineHost.PressButton("FB Init");
            Run(0.1f);
            Assert.Equal(new[] { "Has Init: True", "Has Logged In: False", "FB.Init completed: Is user logged in? False" }, EngineHost.GuiText);
            EngineHost.PressButton("Log In");
            Run(0.1f);
            Assert.Equal("User cancelled log in", EngineHost.GuiText[2]);
        }

        [Fact]
        public void SampleViewsManageButtonDispatchesItsSignalToTheManagers() {
            SceneBuilder scene = new SceneBuilder();
            GameObject root = scene.Root("HelloWorld");
            HelloWorldView view = SceneBuilder.Add<HelloWorldView>(root);
            DoManagementSignal doManagement = new DoManagementSignal();
            doManagement.AddListener(SceneBuilder.Add<ManagerAsMonoBehaviour>(root).DoManagement);
            doManagement.AddListener(new ManagerAsNormalClass().DoManagement);
            view.buttonClicked.AddListener(doManagement.Dispatch);
            scene.Load();
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try {
                Run(0.1f);
                EngineHost.PressButton("Manage");
                Run(0.1f);
            } finally {
                Console.SetOut(console);
            }
            Assert.Equal("Manager implemented as MonoBehaviour\nManager implemented as a normal class\n", output.ToString());
        }

        const string GAME_SCHEMA =
            "CREATE TABLE shop_item_tree(id INTEGER PRIMARY KEY AUTOINCREMENT, player_id INTEGER NOT NULL, parent_id INTEGER, text_id TEXT NOT NULL, "
            + "state TEXT NOT NULL, notify_on_load TEXT NOT NULL DEFAULT 'Y', timestamp TEXT);"
            + "CREATE TABLE soft_currency_log(id INTEGER PRIMARY KEY AUTOINCREMENT, profile_id INTEGER NOT NULL, action TEXT NOT NULL, "
            + "value INTEGER NOT NULL, actor_desc TEXT NOT NULL, timestamp TEXT);"
            + "INSERT INTO shop_item_tree(player_id, text_id, state) VALUES(0, 'Freeze1', 'x'), (0, 'Freeze2', 'y');";

        /// <summary>The scene of the SQL commands' version: a context view with the game's database, and the test views.</summary>
        static string DatabaseScene() {
            string path = Path.Combine(Application.persistentDataPath, "ToolsTest.db");
            File.Delete(path);
            SceneBuilder scene = new SceneBuilder();
            GameObject context = scene.Root("Database");
            SceneBuilder.Add<GameDatabaseManager>(context, "databaseFile", "ToolsTest.db", "schema", EngineHost.TextAsset("GameSchema", GAME_SCHEMA));
            SceneBuilder.Add<SqlContextView>(context);
            SceneBuilder.Add<TesterView>(scene.Root("Tester"));
            SceneBuilder.Add<DatabaseTestView>(scene.Root("DatabaseTest"));
            scene.Load();
            return path;
        }

        [Fact]
        public void DatabaseTestViewLeavesAtOnceItsMediatorLogsADepositAndAWithdrawal() {
            string path = DatabaseScene();
            Assert.Null(GameObject.Find("DatabaseTest"));
            Run(0.1f);
            Assert.Empty(Column(path, "SELECT action FROM soft_currency_log"));

            DatabaseTestMediator mediator = new GameObject("Mediator").AddComponent<DatabaseTestMediator>();
            mediator.addSoftCurrencyLog = new AddSoftCurrencyLogSignal();
            mediator.OnRegister();
            Assert.Equal(new[] { "DEPOSIT 12345 Test Actor", "WITHDRAW 54321 Test Actor" },
                Column(path, "SELECT action || ' ' || value || ' ' || actor_desc FROM soft_currency_log ORDER BY id"));
        }

        [Fact]
        public void TesterViewClearsThePurchasesAFrameAfterRegistering() {
            string path = DatabaseScene();
            EngineHost.Frame(Program.FRAME_TIME);
            Assert.Equal(2, Column(path, "SELECT text_id FROM shop_item_tree").Count);
            EngineHost.Frame(Program.FRAME_TIME);
            Assert.Empty(Column(path, "SELECT text_id FROM shop_item_tree"));
        }

        /// <summary>A context of the SQL commands' version, as a desktop build would bind them.</summary>
        class SqlContext : SignalContext {
            public SqlContext(MonoBehaviour view) : base(view) {
            }

            protected override void mapBindings() {
                commandBinder.Bind<StartSignal>().To<DatabaseStartCommand>().Once();
                commandBinder.Bind<UpgradeDatabaseSignal>().To<NullCommand>().Once();
                commandBinder.Bind<AddSoftCurrencyLogSignal>().To<AddSoftCurrencyLogCommand>();
                commandBinder.Bind<ClearPurchasesSignal>().To<ClearPurchasesCommand>();
                mediationBinder.Bind<TesterView>().To<TesterMediator>();
                mediationBinder.Bind<DatabaseTestView>().To<DatabaseTestMediator>();
            }
        }

        class SqlContextView : MonoBehaviour {
            void Awake() {
                new SqlContext(this);
            }
        }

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
