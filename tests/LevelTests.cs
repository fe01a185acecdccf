using Common.Notification;
using Common.Query;
using Example;
using Game;
using Game.Input;
using UnityEngine;
using Xunit;

namespace Tests {
    public class LevelTests : World {
        public LevelTests() {
            SceneBuilder scene = new SceneBuilder();
            TitleScene.Build(scene);
            LevelScene.Build(scene);
            scene.Load();
            Run(1);
        }

        static void SelectLevel(int level) {
            Utils.GetRequiredComponent<LevelSelectManager>("LevelSelect").SelectLevel(level);
        }

        static void PostLevelCompleted(string levelName) {
            NotificationInstance completed = NotificationSystem.GetInstance().Start("LevelCompleted");
            completed.AddParameter("LevelName", levelName);
            NotificationSystem.GetInstance().Post(completed);
        }

        [Fact]
        public void LevelSelectPlaysTheFirstLevelsComicsOnceThenLoadsTheLevelAtOnce() {
            Post("RequestPlayGame");
            Run(1);
            Assert.Equal(new[] { "OpenLevelSelect", "LevelSelectOpened" }, posted.GetRange(posted.Count - 2, 2));
            Program.Run("tap 50 230");
            Run(0.1f);
            Assert.True(GameObject.Find("Comics").activeInHierarchy);
            Assert.Equal(LevelScene.COMICS_INPUT_LAYER, InputLayerSystem.GetInstance().TopLayer());
            Assert.DoesNotContain("RequestLoadLevel", posted);

            Program.Run("tap 50 230");
            Assert.Equal(new[] { "SetCurrentLevel", "RequestLoadLevel" }, posted.GetRange(posted.Count - 2, 2));
        }

        [Fact]
        public void ALevelAboveTheMaxLevelIsRefused() {
            SelectLevel(2);
            Run(0.1f);
            Assert.DoesNotContain("SetCurrentLevel", posted);
            Assert.Null(GameObject.Find("Comics"));
        }

        [Fact]
        public void CompletingTheMaxLevelUnlocksTheNextAndSavesIt() {
            Assert.Equal(1, QuerySystem.Query<int>("GetMaxLevel"));
            PostLevelCompleted("Level2");
            Assert.Equal(1, QuerySystem.Query<int>("GetMaxLevel"));

            PostLevelCompleted("Level1");
            Assert.Equal(2, QuerySystem.Query<int>("GetMaxLevel"));
            Assert.Equal("2", GameObject.Find("DatabaseBootstrap").GetComponent<DatabaseBootstrap>().Entries.GetValue("MaxLevel"));
            SelectLevel(2);
            Assert.Contains("RequestLoadLevel", posted);
        }

        [Fact]
        public void ComicPagesLeadIntoTheirLevel() {
            SelectLevel(1);
            Run(0.6f);
            for (int page = 0; page < 3; ++page) {
                Post("NextComic");
                Run(0.6f);
            }
            Run(0.6f);
            Assert.Equal(new[] { "ComicsWillLoadLevel", "SetCurrentLevel", "RequestLoadLevel" }, posted.GetRange(posted.Count - 3, 3));
            Assert.Null(GameObject.Find("Comics"));
            Assert.NotEqual(LevelScene.COMICS_INPUT_LAYER, InputLayerSystem.GetInstance().TopLayer());
        }
    }
}
