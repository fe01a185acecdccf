using System.Collections.Generic;
using System.Linq;
using Common.Notification;
using Example;
using Game;
using Game.Input;
using UnityEngine;
using Xunit;

namespace Tests {
    public class ScreensTests : World {
        public ScreensTests() {
            SceneBuilder scene = new SceneBuilder();
            TitleScene.Build(scene);
            ScreensScene.Build(scene);
            scene.Load();
        }

        static void Tap(GameObject go) {
            Vector3 p = ScreensScene.ScreenPoint(ScreensScene.UI_CAMERA, go);
            Program.Run("tap " + p.x + " " + p.y);
        }

        static PlaylistController Playing() {
            return GameObject.Find("Audio").GetComponentsInChildren<PlaylistController>().SingleOrDefault(c => c.CurrentClip != null);
        }

        [Fact]
        public void V7MusicStartsNonBattleAndTurnsOffAndOnWithAFade() {
            Run(0.1f);
            Assert.Equal("NonBattlePlaylistController", Playing().name);
            Post("TurnOffBgm");
            Run(0.25f);
            Assert.InRange(MasterAudio.PlaylistMasterVolume, 0.1f, 0.9f);
            Run(0.3f);
            Assert.Equal(0, MasterAudio.PlaylistMasterVolume);
            Post("TurnOnBgm");
            Run(0.6f);
            Assert.Equal(1, MasterAudio.PlaylistMasterVolume);
        }

        [Fact]
        public void V8MappedNotificationsPlayThroughPooledPlayersUntilSfxIsTurnedOff() {
            GameObject pool = GameObject.Find("SfxPlayerPool");
            List<string> played = new List<string>();
            System.Action<string> post = id => {
                AudioSource[] before = pool.GetComponentsInChildren<AudioSource>();
                Post(id);
                played.AddRange(pool.GetComponentsInChildren<AudioSource>().Except(before).Select(s => s.clip.name));
            };
            for (int i = 0; i < 4; ++i) {
                post("DefenderMeleeAttacked");
            }
            Assert.Equal(4, played.Count);
            Assert.All(played, clip => Assert.StartsWith("SwordHit", clip));
            for (int i = 1; i < played.Count; ++i) {
                Assert.NotEqual(played[i - 1], played[i]);
            }
            Run(1);
            Assert.Empty(pool.GetComponentsInChildren<SfxPlayer>());
            PostWith("CrawlerDied", "UnitId", "Goblin");
            Assert.Equal("GoblinSound", pool.GetComponentsInChildren<AudioSource>().Single().clip.name);
            Run(1);
            Post("TurnOffSfx");
            Post("ButtonClicked");
            Assert.Empty(pool.GetComponentsInChildren<SfxPlayer>());
        }

        static void PostWith(string id, string key, object value) {
            NotificationInstance notification = NotificationSystem.GetInstance().Start(id);
            notification.AddParameter(key, value);
            NotificationSystem.GetInstance().Post(notification);
        }
    }
}
