/*
 * Tests the title screen built from the title and screens scenes. Each test starts from a world
 * reset by the base class, runs frames, and then checks the posted notification ids, the top input
 * layer and the scene objects. Play is requested once while the title is still opening and once
 * after it has opened.
 */
using System.Linq;
using Example;
using Game.Input;
using UnityEngine;
using Xunit;

namespace Tests {
    public class TitleTests : World {
        /// <summary>
        /// Both scenes go into one builder and are loaded together, after the base constructor has
        /// reset the engine and the singletons.
        /// </summary>
        public TitleTests() {
            SceneBuilder scene = new SceneBuilder();
            TitleScene.Build(scene);
            ScreensScene.Build(scene);
            scene.Load();
        }

        [Fact]
        public void TitleOpensOnSystemTimeThenPlayLeavesForLevelSelect() {
            // World time is paused: the overlay fades run on "SystemTime", so the title still opens.
            Common.Time.TimeReferencePool.GetInstance().Get("WorldTime").TimeScale = 0;
            Run(0.1f);
            // At 0.1 s the title still holds the input lock, so the play request posted next does
            // not leave the title.
            Assert.Equal("LockInputLayer", InputLayerSystem.GetInstance().TopLayer());
            Post("RequestPlayGame");
            Run(0.5f);
            // SkipWhile and Take check that TitleLoaded comes directly after TitleOpened in the
            // posted order.
            Assert.Equal(new[] { "TitleOpened", "TitleLoaded" }, posted.SkipWhile(p => p != "TitleOpened").Take(2));
            Assert.DoesNotContain("OpenLevelSelect", posted);
            Assert.Equal(TitleScene.TITLE_INPUT_LAYER, InputLayerSystem.GetInstance().TopLayer());
            Assert.True(GameObject.Find("TitleView").activeSelf);

            // This request arrives with the title input layer on top, so it opens level select.
            Post("RequestPlayGame");
            Run(0.5f);
            Assert.Equal("OpenLevelSelect", posted[posted.Count - 1]);
            Assert.Equal(new[] { "LevelSelect" }, EngineHost.LoadedLevels);
            Assert.Null(GameObject.Find("TitleView"));
            Assert.Null(GameObject.Find("Title"));
        }

        [Fact]
        public void APlayPostedAtOnceWaitsForTheTitleToOpen() {
            // The request goes in before any frame has run, and it is still honoured once the
            // title has opened.
            Program.Run("post RequestPlayGame");
            Run(0.5f);
            Assert.Equal("OpenLevelSelect", posted[^1]);
        }

        [Fact]
        public void QuitButtonEndsTheProgram() {
            Run(0.5f);
            ScreensTests.Tap(GameObject.Find("QuitButton"));
            Assert.True(EngineHost.QuitRequested);
        }
    }
}
