/*
 * Drives the title, screens, level and combat scenes through the World harness to check level
 * selection and comics, the max-level rules, level loading, path queries on the shipped map, and
 * how the tiled map is baked into scene objects. The constructor builds all four scenes into one
 * SceneBuilder, loads them and runs one simulated second, so every test starts from a booted game.
 * Tests act by posting notifications, running console commands through Program.Run or calling
 * components found by name. They then assert on the `posted` list of notification ids, on
 * QuerySystem answers and on scene objects. The static helpers wrap calls that several tests
 * repeat.
 */
using System.Linq;
using Common.Math;
using Common.Notification;
using Common.Query;
using Example;
using Game;
using Game.CrawlerNamespace;
using Game.Input;
using Game.Path;
using Game.Tile;
using Game.Unit;
using JalnoRix.AStar;
using UnityEngine;
using Xunit;

namespace Tests {
    public class LevelTests : World {
        public LevelTests() {
            SceneBuilder scene = new SceneBuilder();
            TitleScene.Build(scene);
            ScreensScene.Build(scene);
            LevelScene.Build(scene);
            CombatScene.Level(scene);
            scene.Load();
            // The simulated second lets start-up work finish before a test acts, so assertions on
            // the tail of `posted` see only what the test itself caused.
            Run(1);
        }

        /// <summary>
        /// Calls the LevelSelectManager directly, so no tap or input layer is involved and only the
        /// manager's own checks, such as the max-level limit, decide the outcome.
        /// </summary>
        static void SelectLevel(int level) {
            Utils.GetRequiredComponent<LevelSelectManager>("LevelSelect").SelectLevel(level);
        }

        /// <summary>
        /// The console command sets the current level before the load is requested, and
        /// LoadingALevel… expects SetCurrentLevel to be posted before RequestLoadLevel.
        /// </summary>
        static void LoadLevel(int level) {
            Program.Run("post SetCurrentLevel LevelNumber=" + level);
            Post("RequestLoadLevel");
        }

        /// <summary>
        /// QuerySystem keeps the request opened by Start, so Start, AddParameter and Complete must
        /// run in this order with no other query in between.
        /// </summary>
        static bool HasPath(Vector3 position) {
            QuerySystem.Start("HasPath").AddParameter("WorldPosition", position);
            return QuerySystem.Complete<bool>();
        }

        /// <summary>
        /// Instantiate names clones "&lt;prefab&gt;(Clone)". Passing true includes inactive
        /// children, so pooled instances parked inactive are counted too.
        /// </summary>
        static int Pooled(string pool, string prefab) {
            return GameObject.Find(pool).GetComponentsInChildren<Transform>(true).Count(t => t.name == prefab + "(Clone)");
        }

        /// <summary>
        /// Carries LevelName because the progression checks compare it with the current max level,
        /// as CompletingTheMaxLevel… shows.
        /// </summary>
        static void PostLevelCompleted(string levelName) {
            NotificationInstance completed = NotificationSystem.GetInstance().Start("LevelCompleted");
            completed.AddParameter("LevelName", levelName);
            NotificationSystem.GetInstance().Post(completed);
        }

        [Fact]
        public void LevelSelectPlaysTheFirstLevelsComicsOnceThenLoadsTheLevelAtOnce() {
            Post("RequestPlayGame");
            Run(1);
            // RequestPlayGame is expected to end with these two ids, in this order.
            Assert.Equal(new[] { "OpenLevelSelect", "LevelSelectOpened" }, posted.GetRange(posted.Count - 2, 2));
            // The buttons take their taps through the input layers: a modal layer over them takes this one.
            InputLayerSystem.GetInstance().PushLockLayer();
            Program.Run("tap 50 230");
            // Popping the lock layer right after the tap shows that the tap was consumed while the
            // lock was on top, not queued.
            InputLayerSystem.GetInstance().PopLockLayer();
            Run(0.1f);
            // GameObject.Find returns null for absent or inactive objects, so null means the
            // comics never opened.
            Assert.Null(GameObject.Find("Comics"));
            // The same tap now reaches the level button. For the first level it opens the comics
            // and pushes their input layer instead of loading the level.
            Program.Run("tap 50 230");
            Run(0.1f);
            Assert.True(GameObject.Find("Comics").activeInHierarchy);
            Assert.Equal(LevelScene.COMICS_INPUT_LAYER, InputLayerSystem.GetInstance().TopLayer());
            Assert.DoesNotContain("RequestLoadLevel", posted);

            // The comics take every tap while they show.
            Program.Run("tap 50 230");
            // 0.6 s covers the fade delay that a load would need, so the absence of
            // RequestLoadLevel here is meaningful.
            Run(0.6f);
            Assert.DoesNotContain("RequestLoadLevel", posted);
            // Skipping the comics and reopening level select sets up a second selection of the
            // same level, which should no longer show them.
            Post("SkipComics");
            Run(1);
            Post("RequestOpenLevelSelect");
            Run(1);

            // Marks where this selection's notifications begin, so the two checks below look only
            // at them.
            int start = posted.Count;
            Program.Run("tap 50 230");
            // A second quick tap is not taken while the screen fades out.
            Program.Run("tap 50 230");
            Run(0.6f);
            // On the second selection the fade starts at once and the level is set and requested
            // with no comics in between.
            Assert.Equal(new[] { "FadeOutToGamePlayStarted", "SetCurrentLevel", "RequestLoadLevel" }, posted.GetRange(start, 3));
            Assert.Single(posted.Skip(start), "RequestLoadLevel");
        }

        [Fact]
        public void ALevelAboveTheMaxLevelIsRefused() {
            // The max level starts at 1, as CompletingTheMaxLevel… asserts, so level 2 is above
            // it.
            SelectLevel(2);
            Run(0.1f);
            Assert.DoesNotContain("SetCurrentLevel", posted);
            Assert.Null(GameObject.Find("Comics"));
        }

        [Fact]
        public void CompletingTheMaxLevelUnlocksTheNextAndSavesIt() {
            Assert.Equal(1, QuerySystem.Query<int>("GetMaxLevel"));
            // Completing a level other than the max one leaves the max unchanged.
            PostLevelCompleted("Level2");
            Assert.Equal(1, QuerySystem.Query<int>("GetMaxLevel"));

            PostLevelCompleted("Level1");
            Assert.Equal(2, QuerySystem.Query<int>("GetMaxLevel"));
            // The profile stores values as strings, so the saved max level reads "2".
            Assert.Equal("2", GameObject.Find("DatabaseBootstrap").GetComponent<DatabaseBootstrap>().Entries.GetValue("MaxLevel"));
            SelectLevel(2);
            Run(0.6f);
            Assert.Contains("RequestLoadLevel", posted);

            // A game's variables may override the saved max level.
            EngineHost.SetField(GameVariablesComponent.GetInstance(), "variables", TitleScene.Variables(
                "MaxAvailableLevel", "3", "OverrideMaxLevel", "true", "MaxLevel", "3"));
            // A fresh manager rereads the game variables, which now carry an override.
            GameObject manager = new GameObject("LevelProgressDataManager");
            // A component added to an inactive object gets no Awake until activation, so the XML
            // field is set before the manager reads it when it is activated.
            manager.SetActive(false);
            SceneBuilder.Add<LevelProgressDataManager>(manager, "levelProgressionXml", LevelScene.Data("LevelProgression"));
            manager.SetActive(true);
            Run(0.1f);
            // The override wins over the saved value of 2.
            Assert.Equal(3, QuerySystem.Query<int>("GetMaxLevel"));
        }

        [Fact]
        public void ComicPagesLeadIntoTheirLevel() {
            SelectLevel(1);
            Run(0.6f);
            // Posts NextComic three times, paging through the comics; the final wait lets the last
            // page hand off to the level.
            for (int page = 0; page < 3; ++page) {
                Post("NextComic");
                Run(0.6f);
            }
            Run(0.6f);
            // The level is set and requested directly after ComicsWillLoadLevel, with no other
            // notification in between.
            int end = posted.IndexOf("ComicsWillLoadLevel");
            Assert.Equal(new[] { "SetCurrentLevel", "RequestLoadLevel" }, posted.GetRange(end + 1, 2));
            Assert.Equal(1, QuerySystem.Query<int>("GetCurrentLevelNumber"));
            Assert.Contains("LevelStarted", posted);
            Assert.Null(GameObject.Find("Comics"));
            // The comics' input layer is popped, so level input is no longer blocked.
            Assert.NotEqual(LevelScene.COMICS_INPUT_LAYER, InputLayerSystem.GetInstance().TopLayer());
        }
    

        [Fact]
        public void LoadingALevelReadsItsDataAnnouncesItOnBothChannelsThenStartsIt() {
            int start = posted.Count;
            LoadLevel(1);
            // Both LevelLoaded notifications and DisableUnlimitedPowerUps are posted during the
            // synchronous load. LevelStarted is not among them and only comes after simulated time
            // has run.
            Assert.Equal(new[] { "SetCurrentLevel", "RequestLoadLevel", "LevelLoaded", "LevelLoaded", "DisableUnlimitedPowerUps" },
                posted.GetRange(start, 5));
            Assert.DoesNotContain("LevelStarted", posted);
            Run(0.1f);
            // The build tutorial is expected to open before the level starts.
            Assert.True(posted.IndexOf("OpenBuildStructureTutorial") < posted.IndexOf("LevelStarted"));
            Assert.Equal("Level1", QuerySystem.Query<string>("GetCurrentLevel"));
            Assert.Equal(1, QuerySystem.Query<int>("GetCurrentLevelNumber"));
            // The same LevelData component is read again after level 2 loads, so the level data is
            // expected to be updated in place rather than replaced.
            LevelData data = Utils.GetRequiredComponent<LevelData>("LevelProcessor");
            Assert.Equal(220, data.InitialResource);
            Assert.Equal("Runner", data.Waves[1].GetSpawnAt(1).UnitId);
            // The loaded level is expected to prepare pooled views and units: 4 Critter views, 4
            // Runner views and 8 Crawler units.
            Assert.Equal(4, Pooled("UnitViews", "Critter"));
            Assert.Equal(4, Pooled("UnitViews", "Runner"));
            Assert.Equal(8, Pooled("Units", "Crawler"));

            LoadLevel(2);
            Run(0.1f);
            Assert.Equal(250, data.InitialResource);
            Assert.Equal("Level2", QuerySystem.Query<string>("GetCurrentLevel"));
            // After level 2 loads, the Runner view count is still 4.
            Assert.Equal(4, Pooled("UnitViews", "Runner"));
        }

        [Fact]
        public void PathQueriesAnswerOnTheShippedMap() {
            LoadLevel(1);
            Run(0.1f);
            PathManager paths = LevelObjectsManager.GetInstance().PathManager;
            TileMapDimension dimension = LevelObjectsManager.GetInstance().TileMapDimension;
            // HasPath answers for world positions, so tile coordinates are turned into tile
            // centres first.
            Assert.True(HasPath(dimension.ResolveTileCenterWorldPosition(2, 3)));
            Assert.False(HasPath(dimension.ResolveTileCenterWorldPosition(0, 0)));
            QuerySystem.Start("GetPathTile").AddParameter("WorldPosition", dimension.ResolveTileCenterWorldPosition(7, 8));
            Assert.Equal(new IntVector2(7, 8), QuerySystem.Complete<PathTile>().TilePosition);

            // START_1 and GOAL_1 are marker names, resolved to tiles of the loaded map.
            PathTile start = paths.ResolveStartTile("START_1");
            PathTile goal = paths.ResolveGoalTile("GOAL_1");
            Assert.Equal(new IntVector2(2, 0), start.TilePosition);
            Assert.Equal(new IntVector2(3, 14), goal.TilePosition);
            // The path object is filled in by QueryPath and reused for the second query below.
            AStarPath<PathTile> path = new AStarPath<PathTile>();
            paths.QueryPath(path, start, goal, CrawlerReachability.GetInstance());
            Assert.True(path.Reachable);
            Assert.Same(goal, path.GetDestination());
            int steps = 0;
            // RestartPath rewinds the path; each NextPath advances one tile, so the loop counts 24
            // steps between start and goal.
            for (path.RestartPath(); path.HasMorePath(); path.NextPath()) {
                ++steps;
            }
            Assert.Equal(24, steps);

            // Reachability is per tile: (2,10) is refused while (3,10) next to it is accepted.
            Assert.False(paths.IsReachable(new IntVector2(2, 10), CrawlerReachability.GetInstance()));
            Assert.True(paths.IsReachable(new IntVector2(3, 10), CrawlerReachability.GetInstance()));
            Assert.False(paths.IsReachable(new IntVector2(0, 0), CrawlerReachability.GetInstance()));
            // The start tile's weight is 8 before any defender is built.
            Assert.Equal(8, paths.GetPathTileWeight(start.TilePosition));

            // Builds on the second EmptySlot of the map; half a second lets the defender spawn and
            // take its tile.
            Utils.GetRequiredComponent<BuildingPool>("BuildingPool").CreateBuilding("SilverKnightBuilding",
                GameObject.Find("MapObjects").GetComponentsInChildren<EmptySlot>()[1]);
            Run(0.5f);
            IntVector2 guarded = Object.FindObjectOfType<Defender>().SelfTileTransform.TilePosition;
            Assert.True(paths.HasPath(guarded));
            // The guarded tile's weight is expected to be at least the plain start weight of 8.
            Assert.True(paths.GetPathTileWeight(guarded) >= 8);

            // A map loaded again after Awake gets its own graph, and the defenders weigh on its tiles.
            TileMapParser parser = Utils.GetRequiredComponent<TileMapParser>("TileMapParser");
            // Load rebuilds the graph from the parser's map; the position-based QueryPath overload
            // is then used on the new graph.
            paths.Load(parser.TileMap, parser.TileMapDimension);
            paths.QueryPath(path, start.TilePosition, goal.TilePosition, CrawlerReachability.GetInstance());
            Assert.True(path.Reachable);
            Run(0.1f);
            Assert.True(paths.GetPathTileWeight(guarded) >= 8);
        }

        [Fact]
        public void PathTablesAnswerOnlyForTheirTilesAndClearedGroupsHaveNone() {
            // A standalone tile marked as START_1, with no scene needed.
            PathTile start = new PathTile(Vector3.zero, 0, 1);
            start.PathDescription = PathDescription.START_1.TiledValue;
            PathTileTable table = new PathTileTable(2, 2);
            // The table is 2 by 2 and only cell (0,1) holds a tile.
            table.Set(start, 0, 1);
            Assert.True(table.HasTile(0, 1));
            Assert.False(table.HasTile(1, 0));
            // A column outside the 2-wide table answers false rather than throwing.
            Assert.False(table.HasTile(2, 0));

            // The manager keeps tiles by their description and only tracks descriptions added
            // first.
            InterestingTileManager starts = new InterestingTileManager();
            starts.AddDescription(PathDescription.START_1);
            starts.Manage(start);
            Assert.Same(start, starts.GetTile("START_1"));
            starts.Clear();
            // After Clear, asking for a description throws an Exception whose message contains "no
            // tiles", instead of returning null.
            Assert.Contains("no tiles", Assert.Throws<System.Exception>(() => starts.GetTile("START_1")).Message);
        }

        [Fact]
        public void UnitManagerAnswersTheDefinitionsAndRequestsUnitsWithTheirViews() {
            UnitManager units = Utils.GetRequiredComponent<UnitManager>("UnitManager");
            QuerySystem.Start("GetUnitData").AddParameter("UnitId", "Vulture");
            UnitData vulture = QuerySystem.Complete<UnitData>();
            // A unit's data can be both flying and crawler at once.
            Assert.True(vulture.IsFlying() && vulture.IsCrawler());

            // A Critter request returns a pooled Crawler unit carrying Critter's data, with a
            // Critter view cloned as its child.
            GameObject critter = units.Request("Critter", Vector3.zero);
            Assert.Equal("Crawler(Clone)", critter.name);
            Assert.Same(units.GetUnitData("Critter"), critter.GetComponent<Unit>().UnitData);
            Assert.NotNull(critter.transform.FindChild("Critter(Clone)").GetComponent<UnitView>());

            // The building pool parses the Buildings text on its own and maps a unit id to its
            // building.
            Game.Building.BuildingDataPool buildings = new Game.Building.BuildingDataPool(LevelScene.Data("Buildings").text);
            Assert.Equal("FrostMageBuilding", buildings.GetByUnitId("FrostMage").Id);
        }

        [Fact]
        public void TheTiledMapIsBakedIntoSlotsRoadsMarkersAndThePathTable() {
            TileMap map = TmxReader.Read(LevelScene.Data("Map").text);
            // The map is 10 by 15 tiles of 32 by 32 pixels.
            Assert.Equal(new[] { 10, 15, 32, 32 }, new[] { map.Width, map.Height, map.TileWidth, map.TileHeight });
            TileLayer view = map.GetLayer("PathView");
            // Walks all 150 cells, column i % 10 and row i / 10, counting those the PathView layer
            // marks as road.
            int roads = Enumerable.Range(0, 150).Count(i => view.GetValueAt(i % 10, i / 10) == TileDescription.PATH_VIEW.IntValue);
            TiledObject cameraStart = map.GetObjectGroup("Objects").GetObjectWithName("CameraStartPosition");
            // Tiled object positions are top-left, in map pixels.
            Assert.Equal(new IntVector2(144, 224), cameraStart.TopLeftPosition);

            TileMapParser parser = Utils.GetRequiredComponent<TileMapParser>("TileMapParser");
            Assert.Equal(4, GameObject.Find("MapObjects").GetComponentsInChildren<EmptySlot>().Length);
            // Each road cell becomes one child of both the tile batcher and the minimap batcher.
            Assert.Equal(roads, parser.TileMapBatcher.transform.childCount);
            Transform mini = parser.MiniMapBatcher.transform;
            Assert.Equal(roads, mini.childCount);
            Assert.Equal(0.25f, mini.GetChild(0).GetComponent<tk2dSprite>().color.a);
            Assert.Equal(LayerMask.NameToLayer("Minimap"), mini.GetChild(0).gameObject.layer);
            Assert.NotNull(GameObject.Find("EnemyStart").transform.FindChild("EnemyStart(Clone)"));
            // The object's world centre is its top-left plus half of a 32-pixel tile: (144 + 16,
            // 224 + 16) = (160, 240).
            Assert.Equal(parser.TileMapDimension.ResolveWorldPosition(new IntVector2(160, 240)), parser.GetMapObjectWorldCenter("CameraStartPosition"));
            Assert.Equal(new Vector3(parser.TileMapDimension.Right, parser.TileMapDimension.Top, 0), parser.TileMapBounds.max);
            Assert.True(parser.IsInsideMap(parser.TileMapDimension.ResolveTileCenterWorldPosition(7, 8)));
            // Tile (2,0), the START_1 tile in PathQueriesAnswerOnTheShippedMap, is expected to
            // fall outside the map.
            Assert.False(parser.IsInsideMap(parser.TileMapDimension.ResolveTileCenterWorldPosition(2, 0)));
        }
    }
}
