using System.Linq;
using Common.Notification;
using Example;
using Game;
using Game.Input;
using UnityEngine;
using Xunit;

namespace Tests {
    /// <summary>A level scene with its combat world, level 1 loaded.</summary>
    public abstract class CombatWorld : World {
        protected CombatWorld() {
            SceneBuilder scene = new SceneBuilder();
            TitleScene.Build(scene);
            CombatScene.Level(scene);
            scene.Load();
            Program.Run("post SetCurrentLevel LevelNumber=1");
            Post("RequestLoadLevel");
            Run(0.2f);
            posted.Clear();
        }

        protected static T Find<T>(string name) where T : Component {
            return GameObject.Find(name).GetComponent<T>();
        }

        /// <summary>Builds on a slot of the map (in the order of the map's objects).</summary>
        protected static Building CreateBuilding(string buildingId, int slot) {
            Find<BuildingPool>("BuildingPool").CreateBuilding(buildingId,
                GameObject.Find("MapObjects").GetComponentsInChildren<EmptySlot>()[slot]);
            return Active<Building>().Last();
        }

        /// <summary>The active objects of type T in the pools.</summary>
        protected static T[] Active<T>() where T : Component {
            return new[] { "BuildingPool", "UnitManager", "EffectsManager", "CombatSystem" }
                .SelectMany(pool => GameObject.Find(pool).GetComponentsInChildren<T>()).ToArray();
        }

        protected static Crawler Spawn(string unitId) {
            GameObject crawler = Find<UnitManager>("UnitManager").Request(unitId);
            crawler.GetComponent<Crawler>().Init("START_1", "GOAL_1");
            NotificationInstance notification = FrequentNotifications.Start("CrawlerInstantiated");
            notification.AddParameter("CrawlerObject", crawler);
            FrequentNotifications.Post(notification);
            return crawler.GetComponent<Crawler>();
        }

        protected int Count(string id) {
            return posted.Count(p => p == id);
        }
    }

    public class CombatTests : CombatWorld {
        [Fact]
        public void L3WavesSpawnTheirCrawlersAfterEachWarning() {
            Post("StartWavesRequested");
            Post("StartWavesRequested");
            Run(0.1f);
            Assert.Equal(new[] { "StartWavesRequested", "WavesStarted", "LevelWarningStarted", "StartWavesRequested" }, posted);
            Run(5f);
            Assert.Equal(2, Count("CrawlerInstantiated"));
            Assert.Equal(1, Count("LevelWarningEnded"));
            Run(3f);
            Assert.Equal(4, Count("CrawlerInstantiated"));
            Assert.Equal(2, Count("LevelWarningStarted"));
            Run(6f);
            Assert.Equal(10, Count("CrawlerInstantiated"));
            Assert.Equal(2, Count("LevelWarningEnded"));
        }

        [Fact]
        public void L4LastWaveClearedCompletesTheLevelWithStarsThenMovesOn() {
            CreateBuilding("SilverKnightBuilding", 0);
            CreateBuilding("SilverKnightBuilding", 2);
            Post("StartWavesRequested");
            Run(40f);
            Assert.Equal(1, Count("LevelCompleted"));
            Assert.Equal(10, Count("CrawlerDied") + Count("CrawlerReachedGoal"));
            // One crawler got through: life 9 is three stars, 25 shards each.
            Assert.Equal(9, Find<PlayerLife>("PlayerLife").Life);
            Assert.Equal(75, Common.Query.QuerySystem.Query<int>("GetSoftCurrencyCount"));
            Assert.True(GameObject.Find("LevelCompleteRoot").activeSelf);
            Assert.Equal(LevelCompleteManager.LAYER_NAME, InputLayerSystem.GetInstance().TopLayer());

            Post("GoToNextLevelRequested");
            Assert.Equal(2, Find<LevelProgression>("LevelProcessor").CurrentLevelNumber);
            Assert.Equal(new[] { "MoveToNextLevel", "RequestOpenLevelSelect", "ReclaimObjects", "ReclaimObjects", "OpenLevelSelect" },
                posted.SkipWhile(p => p != "MoveToNextLevel"));
        }

        [Fact]
        public void L5LifeAtZeroFailsTheLevelAndReplayRestartsIt() {
            Post("StartWavesRequested");
            Run(40f);
            Assert.Equal(0, Find<PlayerLife>("PlayerLife").Life);
            Assert.Equal(1, Count("LevelFailed"));
            Assert.DoesNotContain("LevelCompleted", posted);
            Assert.Contains("PauseGame", posted);
            Assert.Equal(LevelFailManager.LAYER_NAME, InputLayerSystem.GetInstance().TopLayer());

            Post("ReplayLevelRequested");
            Run(0.1f);
            Assert.Equal(new[] { "ReplayLevelRequested", "RestartLevel", "ReclaimObjects", "ReclaimObjects" },
                posted.SkipWhile(p => p != "ReplayLevelRequested").Take(4));
            Assert.Contains("LevelStarted", posted.SkipWhile(p => p != "RestartLevel"));
            Assert.Equal(10, Find<PlayerLife>("PlayerLife").Life);
        }

        [Fact]
        public void L6L7ReclaimReturnsEveryPooledObjectThenTheLevelReloads() {
            CreateBuilding("SilverKnightBuilding", 0);
            Post("StartWavesRequested");
            Run(5f);
            Assert.NotEmpty(Active<Crawler>());
            Assert.NotEmpty(Active<CombatSession>());
            posted.Clear();
            Post("RestartLevel");
            Assert.Empty(Active<Building>());
            Assert.Empty(Active<Unit>());
            Assert.Empty(Active<BuildingView>());
            Assert.Empty(Active<UnitView>());
            Assert.Empty(Active<Effect>());
            Run(0.1f);
            Assert.Equal(1, Count("LevelLoaded") / 2);
            Assert.Contains("LevelStarted", posted);
            Run(10f);
            Assert.DoesNotContain("CrawlerInstantiated", posted);

            Post("RequestOpenLevelSelect");
            Assert.Equal("OpenLevelSelect", posted.Last());
        }

        [Fact]
        public void C2GroundCrawlerWalksThePathToTheGoal() {
            Crawler crawler = Spawn("Critter");
            Run(0.1f);
            Vector3 start = crawler.transform.position;
            Run(2f);
            Assert.True(crawler.transform.position.y < start.y);
            Assert.DoesNotContain("CrawlerReachedGoal", posted);
            Run(20f);
            Assert.Equal(1, Count("CrawlerReachedGoal"));
            Assert.Equal(9, Find<PlayerLife>("PlayerLife").Life);
            Run(6f);
            Assert.Empty(Active<Crawler>());
        }
    }
}
