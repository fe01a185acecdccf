/*
 * Integration tests that drive a combat level through notifications and simulated time, then check
 * the recorded notification ids and the state of pooled objects. CombatWorld builds the title and
 * combat scenes and loads level 1. It then clears the record, so each test starts from an idle
 * level with an empty posted list. Its static helpers read scene objects by name: Find,
 * CreateBuilding, Active and Spawn. Tests call Post or a helper, advance time with Run, and assert
 * on posted, on Count, or on component state. Several asserts come right after Post with no Run,
 * so the test expects the posted chain and its effects to be complete by then.
 */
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
        /// <summary>
        /// The order matters: SetCurrentLevel must be posted before RequestLoadLevel, and the 0.2
        /// seconds let the load settle before the record is cleared.
        /// </summary>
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

        /// <summary>
        /// GameObject.Find returns null for an unknown name, so a misspelt name fails here with a
        /// NullReferenceException rather than a clear assert.
        /// </summary>
        protected static T Find<T>(string name) where T : Component {
            return GameObject.Find(name).GetComponent<T>();
        }

        /// <summary>Builds on a slot of the map (in the order of the map's objects).</summary>
        protected static Building CreateBuilding(string buildingId, int slot) {
            // GetComponentsInChildren without includeInactive skips inactive GameObjects, so the
            // slot index counts only the map's active EmptySlots. After a slot is built on, later
            // indices may refer to different slots.
            Find<BuildingPool>("BuildingPool").CreateBuilding(buildingId,
                GameObject.Find("MapObjects").GetComponentsInChildren<EmptySlot>()[slot]);
            // Returns the last active Building in pool order, which the tests treat as the one
            // just created.
            return Active<Building>().Last();
        }

        /// <summary>The active objects of type T in the pools.</summary>
        protected static T[] Active<T>() where T : Component {
            // The pools are searched in this fixed order and concatenated, so BuildingPool
            // components come first. Only components on active GameObjects count, because
            // includeInactive is not passed.
            return new[] { "BuildingPool", "UnitManager", "EffectsManager", "CombatSystem" }
                .SelectMany(pool => GameObject.Find(pool).GetComponentsInChildren<T>()).ToArray();
        }

        protected static Crawler Spawn(string unitId) {
            // The crawler is taken from the UnitManager pool and given fixed start and goal
            // points, so every spawned crawler walks the same path.
            GameObject crawler = Find<UnitManager>("UnitManager").Request(unitId);
            crawler.GetComponent<Crawler>().Init("START_1", "GOAL_1");
            // Spawn posts CrawlerInstantiated itself with the crawler attached.
            // Count("CrawlerInstantiated") in a test therefore includes these manual spawns.
            NotificationInstance notification = FrequentNotifications.Start("CrawlerInstantiated");
            notification.AddParameter("CrawlerObject", crawler);
            FrequentNotifications.Post(notification);
            return crawler.GetComponent<Crawler>();
        }

        /// <summary>
        /// Counts exact id matches since posted was last cleared, which happens in the constructor
        /// or in the test itself.
        /// </summary>
        protected int Count(string id) {
            return posted.Count(p => p == id);
        }
    }

    public class CombatTests : CombatWorld {
        [Fact]
        public void L3WavesSpawnTheirCrawlersAfterEachWarning() {
            // The duplicate request is recorded, but the expected sequence shows no second
            // WavesStarted after it, so a repeat request while waves run adds nothing.
            Post("StartWavesRequested");
            Post("StartWavesRequested");
            Run(0.1f);
            Assert.Equal(new[] { "StartWavesRequested", "WavesStarted", "LevelWarningStarted", "StartWavesRequested" }, posted);
            // Times add up: 5.1 seconds in, 2 crawlers and 1 ended warning. At 8.1 seconds there
            // are 4 crawlers and a second warning. At 14.1 seconds all 10 crawlers are out and
            // both warnings have ended.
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
            // Every one of level 1's 10 crawlers must end in exactly one of the two outcomes.
            Assert.Equal(10, Count("CrawlerDied") + Count("CrawlerReachedGoal"));
            // One crawler got through: life 9 is three stars, 25 shards each.
            Assert.Equal(9, Find<PlayerLife>("PlayerLife").Life);
            Assert.Equal(75, Common.Query.QuerySystem.Query<int>("GetSoftCurrencyCount"));
            Assert.True(GameObject.Find("LevelCompleteRoot").activeSelf);
            Assert.Equal(LevelCompleteManager.LAYER_NAME, InputLayerSystem.GetInstance().TopLayer());

            // No Run follows, so the level number and the whole chain up to OpenLevelSelect are
            // expected straight from the post.
            Post("GoToNextLevelRequested");
            Assert.Equal(2, Find<LevelProgression>("LevelProcessor").CurrentLevelNumber);
            Assert.Equal(new[] { "MoveToNextLevel", "RequestOpenLevelSelect", "FadeOutToLevelSelectStarted", "ReclaimObjects", "ReclaimObjects", "OpenLevelSelect" },
                posted.SkipWhile(p => p != "MoveToNextLevel"));
        }

        [Fact]
        public void L4TheLastLevelsDestroyersFightTheirWayThroughThenItsCompletionIsTheFinalOne() {
            // Switches from the level 1 the constructor loaded to level 30, which is treated as
            // the last level.
            Program.Run("post SetCurrentLevel LevelNumber=30");
            Post("RequestLoadLevel");
            CreateBuilding("SilverKnightBuilding", 0);
            Post("StartWavesRequested");
            Run(45f);
            Assert.Contains("DestroyerAttacked", posted);
            Assert.Equal(3, Count("CrawlerDied") + Count("CrawlerReachedGoal"));
            Assert.Equal(1, Count("LevelCompleted"));
            Post("GoToNextLevelRequested");
            Assert.Equal("FinalLevelCompleted", posted.Last());
        }

        [Fact]
        public void L5LifeAtZeroFailsTheLevelAndReplayRestartsIt() {
            // With no buildings every crawler reaches the goal, and 10 life drop to 0.
            Post("StartWavesRequested");
            Run(40f);
            Assert.Equal(0, Find<PlayerLife>("PlayerLife").Life);
            Assert.Equal(1, Count("LevelFailed"));
            Assert.DoesNotContain("LevelCompleted", posted);
            Assert.Contains("PauseGame", posted);
            Assert.Equal(LevelFailManager.LAYER_NAME, InputLayerSystem.GetInstance().TopLayer());

            // Replay is expected to go through RestartLevel, and the two pools are then reclaimed.
            Post("ReplayLevelRequested");
            Run(0.1f);
            Assert.Equal(new[] { "ReplayLevelRequested", "RestartLevel", "ReclaimObjects", "ReclaimObjects" },
                posted.SkipWhile(p => p != "ReplayLevelRequested").Take(4));
            Assert.Contains("LevelStarted", posted.SkipWhile(p => p != "RestartLevel"));
            // Life is back to the starting 10 seen in C2, where one goal costs 1 life.
            Assert.Equal(10, Find<PlayerLife>("PlayerLife").Life);
        }

        [Fact]
        public void L6RestartReloadsTheLevelAndLeavingOpensTheLevelSelect() {
            Post("StartWavesRequested");
            Run(5f);
            // The record is cleared so Take(3) starts at the RestartLevel posted below.
            posted.Clear();
            Post("RestartLevel");
            Run(0.1f);
            Assert.Equal(new[] { "RestartLevel", "ReclaimObjects", "ReclaimObjects" }, posted.Take(3));
            Assert.Contains("LevelLoaded", posted);
            Assert.Contains("LevelStarted", posted);
            // Ten seconds pass with no crawler, so a restart does not start waves by itself.
            Run(10f);
            Assert.DoesNotContain("CrawlerInstantiated", posted);

            Post("RequestOpenLevelSelect");
            Assert.Equal("OpenLevelSelect", posted.Last());
        }

        [Fact]
        public void L7ReclaimReturnsEveryPooledObject() {
            CreateBuilding("SilverKnightBuilding", 0);
            Post("StartWavesRequested");
            Run(8f);
            Assert.NotEmpty(Active<Crawler>());
            Assert.NotEmpty(Active<CombatSession>());
            Assert.NotEmpty(Active<Effect>());
            // The pools are checked with no Run, so reclaiming must be complete when the post
            // returns. The slots are read with includeInactive true, so hidden slots must also be
            // Activated again.
            Post("RestartLevel");
            Assert.Empty(Active<Building>());
            Assert.Empty(Active<Unit>());
            Assert.Empty(Active<BuildingView>());
            Assert.Empty(Active<UnitView>());
            Assert.Empty(Active<Effect>());
            Assert.All(GameObject.Find("MapObjects").GetComponentsInChildren<EmptySlot>(true), slot => Assert.True(slot.Activated));
        }

        [Fact]
        public void C2GroundCrawlerWalksThePathToTheGoal() {
            Crawler crawler = Spawn("Critter");
            // The start position is read after 0.1 seconds so the crawler has been placed on the
            // path first.
            Run(0.1f);
            Vector3 start = crawler.transform.position;
            Run(2f);
            // On level 1's START_1 to GOAL_1 path, the first two seconds move the crawler down the
            // screen.
            Assert.True(crawler.transform.position.y < start.y);
            Assert.DoesNotContain("CrawlerReachedGoal", posted);
            Run(20f);
            Assert.Equal(1, Count("CrawlerReachedGoal"));
            Assert.Equal(9, Find<PlayerLife>("PlayerLife").Life);
            // The extra 6 seconds let the crawler leave the pools after reaching the goal.
            Run(6f);
            Assert.Empty(Active<Crawler>());
        }
    
        [Fact]
        public void C3FlyingCrawlerFliesItsPathOutOfMeleeReach() {
            CreateBuilding("SilverKnightBuilding", 0);
            Spawn("Vulture");
            Run(20f);
            Assert.Equal(1, Count("CrawlerReachedGoal"));
            // A knight building stands on slot 0, yet no melee attack occurs, so its defenders
            // never reach the Vulture.
            Assert.DoesNotContain("DefenderMeleeAttacked", posted);
        }

        [Fact]
        public void C4TheBlockedCrawlerFightsTheDefenderAttackingIt() {
            CreateBuilding("SilverKnightBuilding", 0);
            Crawler crawler = Spawn("Brawler");
            Run(6f);
            Assert.Contains("CrawlerAttacked", posted);
            // At least one defender must have lost hit points, showing the crawler hit back.
            Assert.Contains(Active<Defender>(), d => d.GetComponent<Life>().HitPoints < d.GetComponent<Life>().MaxHp);
            Assert.True(crawler.HasBlocker());
        }

        [Fact]
        public void C5DefendersAcquireChaseAndAttackWithCriticalHits() {
            // Random.seed fixes Unity's generator, so the critical-hit roll is reproducible.
            Random.seed = 1;
            CreateBuilding("SilverKnightBuilding", 0);
            Defender[] defenders = Active<Defender>();
            float[] home = defenders.Select(d => d.transform.position.x).ToArray();
            Crawler crawler = Spawn("Brawler");
            Run(6f);
            Assert.All(defenders, d => Assert.True(d.HasTarget()));
            // The defenders' x positions must differ from their homes, showing they moved to
            // chase.
            Assert.NotEqual(home, defenders.Select(d => d.transform.position.x).ToArray());
            Assert.NotEmpty(Active<CombatSession>());
            Assert.True(crawler.Life.HitPoints < crawler.Life.MaxHp);
            Assert.Contains("DefenderMeleeAttacked", posted);
            Assert.Contains("DefenderMeleeAttackedCritical", posted);
        }

        [Fact]
        public void C5AnAttackWhilePausedSkipsAReadyClipTheUnitLacks() {
            GameObject prefab = CombatScene.UnitView("Critter");
            tk2dSpriteAnimation library = prefab.GetComponent<tk2dSpriteAnimator>().Library;
            // Removes the AttackReady clip from the prefab's library before instancing, so the
            // view lacks the melee ready clip.
            library.clips = library.clips.Where(c => c.name != "AttackReady").ToArray();
            UnitView view = ((GameObject)Object.Instantiate(prefab)).GetComponent<UnitView>();
            view.Pause();
            // Both attacks are requested while paused. After Resume the test expects the ranged
            // ready clip, since the melee one is missing.
            view.DoRangedAttack();
            view.DoAttack();
            view.Resume();
            Assert.Equal("AttackReadyRanged", view.Animator.CurrentClip.name);
        }

        [Fact]
        public void C5ADefenderAttacksAtItsUnitsRate() {
            CreateBuilding("DarkKnightBuilding", 0);
            // Index 1 picks the second defender of the only building, since BuildingPool comes
            // first in Active.
            Unit knight = Active<Defender>()[1].GetComponent<Unit>();
            System.Collections.Generic.List<float> attacks = new System.Collections.Generic.List<float>();
            FrequentNotifications.AddHandler(new Handler(n => {
                // The DefenderMelee prefix matches both the normal and the critical melee ids.
                // Only this knight's attacks are timed.
                if (n.GetId().StartsWith("DefenderMelee") && n.GetParameter<Unit>("AttackerUnit") == knight) {
                    attacks.Add(Time.time);
                }
            }));
            Spawn("Tyrant");
            Run(16f);
            Assert.True(attacks.Count > 5);
            // The DarkKnight attacks 1.2 times a second.
            Assert.InRange((attacks[attacks.Count - 1] - attacks[1]) / (attacks.Count - 2), 0.8f, 0.9f);
        }

        /// <summary>
        /// Adapts a delegate to NotificationHandler so a test can listen inline. Its id is always
        /// "Handler".
        /// </summary>
        class Handler : NotificationHandler {
            private readonly System.Action<Notification> handle;

            public Handler(System.Action<Notification> handle) {
                this.handle = handle;
            }

            public string GetNotificationHandlerId() {
                return "Handler";
            }

            public void HandleNotification(Notification notification) {
                handle(notification);
            }
        }

        [Fact]
        public void C6FireballsSplashTheCrawlersAround() {
            CreateBuilding("FireMageBuilding", 0);
            Crawler first = Spawn("Crab");
            // The second Crab follows 0.3 seconds behind the first, so both crabs are close
            // together. Damage to both shows the fireball's splash.
            Run(0.3f);
            Crawler second = Spawn("Crab");
            Run(8f);
            Assert.Contains("FireProjectileImpact", posted);
            Assert.True(first.Life.HitPoints < first.Life.MaxHp);
            Assert.True(second.Life.HitPoints < second.Life.MaxHp);
        }

        [Fact]
        public void C7AKilledCrawlerPaysItsRewardAndLeaves() {
            CreateBuilding("SilverKnightBuilding", 0);
            Crawler crawler = Spawn("Critter");
            Run(10f);
            Assert.Equal(1, Count("CrawlerDied"));
            // The single acquired-resource text reads "5", the Critter's reward; includeInactive
            // is true so a hidden text is still found.
            Assert.Equal(225, Find<ResourceBank>("WorldResourceBank").ResourceCount);
            Assert.Contains("WorldResourceChanged", posted);
            Assert.Contains("UnitDied", posted);
            Assert.Equal("5", GameObject.Find("AcquiredResourcePool").GetComponentsInChildren<tk2dTextMesh>(true).Single().text);
            // The dead crawler has already left CrawlerManager's children, yet its GameObject
            // stays active until the extra 6 seconds have passed.
            Assert.Empty(Find<CrawlerManager>("CrawlerManager").GetComponentsInChildren<Crawler>());
            Run(6f);
            Assert.False(crawler.gameObject.activeSelf);
        }

        [Fact]
        public void C8ADeadDefenderRespawnsAtItsRallyPointAndHealsWhenIdle() {
            Building building = CreateBuilding("SilverKnightBuilding", 0);
            Defender defender = Active<Defender>()[0];
            Vector3 rally = defender.transform.position;
            Life life = defender.GetComponent<Life>();
            // After 50 damage and 3 idle seconds, more than MaxHp minus 50 shows healing has
            // begun.
            life.TakeDamage(50);
            Run(3f);
            Assert.True(life.HitPoints > life.MaxHp - 50);

            Spawn("Tyrant");
            Run(9f);
            Assert.Equal(1, Count("DefenderDied"));
            Assert.True(life.IsDead);
            // Exactly one RatioBar is expected under the building while its defender is dead.
            Assert.Single(building.GetComponentsInChildren<RatioBar>());
            Run(5f);
            Assert.Equal(life.MaxHp, life.HitPoints);
            // After 5 more seconds the defender is at full health and back at its rally x, within
            // 3 decimal places.
            Assert.Equal(rally.x, defender.transform.position.x, 3);
        }

        /// <summary>
        /// Posts a notification with one parameter. The slow and freeze notifications below use
        /// different keys and value types.
        /// </summary>
        static void PostWith(string id, string key, object value) {
            NotificationInstance notification = FrequentNotifications.Start(id);
            notification.AddParameter(key, value);
            FrequentNotifications.Post(notification);
        }

        [Fact]
        public void C9SlowThenFreezeHoldACrawler() {
            Crawler crawler = Spawn("Critter");
            Run(1f);
            float speed = crawler.CachedUnit.GetSpeed();
            // The slow takes the crawler's Unit under UnitObject, while the freeze takes the
            // Crawler itself under CrawlerObject.
            PostWith("SlowCrawler", "UnitObject", crawler.CachedUnit);
            Assert.True(crawler.CachedUnit.GetSpeed() < speed);
            PostWith("FreezeCrawler", "CrawlerObject", crawler);
            Run(1f);
            Vector3 frozen = crawler.transform.position;
            // The position is recorded 1 second into the freeze. Two more seconds with speed 0
            // must leave it unchanged.
            Run(2f);
            Assert.Equal(0, crawler.CachedUnit.GetSpeed());
            Assert.Equal(frozen, crawler.transform.position);
            Assert.Contains("RequestFreezeEffect", posted);
            // Four seconds later both effects have worn off: the original speed is back and the
            // crawler has moved.
            Run(4f);
            Assert.Equal(speed, crawler.CachedUnit.GetSpeed());
            Assert.NotEqual(frozen, crawler.transform.position);
        }

        [Fact]
        public void C10TheHealthBarShowsAfterAHitThenHidesAndStaysHiddenOnDeath() {
            Crawler crawler = Spawn("Critter");
            Renderer bar = crawler.GetComponentInChildren<LifeView>().GetComponentInChildren<Renderer>();
            Run(0.1f);
            Assert.False(bar.enabled);
            // The bar is hidden at first and shows only after damage.
            crawler.TakeDamage(10);
            Run(0.1f);
            Assert.True(bar.enabled);
            // After 3.5 seconds without a hit the bar hides again.
            Run(3.5f);
            Assert.False(bar.enabled);
            crawler.TakeDamage(10);
            Run(0.1f);
            // The second and third hits of 10 kill the Critter. The bar must stay hidden after
            // death and not reappear from the last hit.
            crawler.TakeDamage(10);
            Run(0.1f);
            Assert.False(bar.enabled);
            Assert.Equal(1, Count("CrawlerDied"));
        }

        [Fact]
        public void C11TheDataTreeCrawlerWalksAndFightsMeleeAndRangedDefenders() {
            Crawler crawler = Spawn("Destroyer");
            Assert.IsType<CrawlerBehaviour>(crawler.GetComponent<CrawlerBehaviour>());
            Run(30f);
            Assert.Equal(1, Count("CrawlerReachedGoal"));
            // A Destroyer reaching the goal costs 2 life, from 10 to 8.
            Assert.Equal(8, Find<PlayerLife>("PlayerLife").Life);

            CreateBuilding("FireMageBuilding", 0);
            Spawn("Destroyer");
            Run(12f);
            Assert.Contains("DestroyerAttackedRanged", posted);
        }

        [Fact]
        public void C11TheTk2dActionsOfADataTreeSetAndFadeASprite() {
            GameObject go = new GameObject("Faded");
            tk2dSprite sprite = go.AddComponent<tk2dSprite>();
            // The sequence sets the alpha to 0.5, fades to 0.2 at once because FadeTime is 0, then
            // fades to 1 over one second of WorldTime.
            SceneBuilder.Add<BananaTree.BananaTreeBehaviour>(go, "treeData", EngineHost.TextAsset("Fade",
                "<BananaTree name='Fade'><ExecuteOnce><Sequence>"
                + "<Action type='Game.SetTk2dSpriteAlpha' SpriteObject='.' Alpha='0.5'/>"
                + "<Action type='Game.FadeTk2dSprite' SpriteObject='.' AlphaFrom='0.5' AlphaTo='0.2' FadeTime='0' TimeReferenceName='WorldTime'/>"
                + "<Action type='Game.FadeTk2dSprite' SpriteObject='.' AlphaFrom='0.2' AlphaTo='1' FadeTime='1' TimeReferenceName='WorldTime'/>"
                + "</Sequence></ExecuteOnce></BananaTree>"));
            Run(0.1f);
            // After 0.1 seconds the alpha has risen just above 0.2. A linear fade would give 0.28.
            Assert.InRange(sprite.color.a, 0.2f, 0.3f);
            Run(1f);
            Assert.Equal(1, sprite.color.a);
        }

        [Fact]
        public void C12ACrawlerOutOfViewGetsAnArrowAtTheScreenEdge() {
            Transform mount = GameObject.Find("WorldCameraMount").transform;
            Crawler crawler = Spawn("Critter");
            Run(0.1f);
            // Shrinking the camera and moving its mount to y -0.7 puts the crawler out of view.
            Find<Camera>("WorldCamera").orthographicSize = 0.3f;
            mount.position = new Vector3(0, -0.7f, 0);
            Run(2f);
            GameObject arrow = GameObject.Find("OutOfViewPool").GetComponentsInChildren<CrawlerOutOfViewIndicator>().Single()
                .transform.Find("Arrow").gameObject;
            Assert.True(arrow.activeSelf);
            // A y scale of -1 shows the arrow is flipped vertically for this side of the screen.
            Assert.Equal(-1, arrow.transform.localScale.y);
            // Centring the mount on the crawler brings it back into view, so the arrow must hide.
            mount.position = crawler.transform.position;
            Run(0.1f);
            Assert.False(arrow.activeSelf);
        }

        [Fact]
        public void C13AnEmptyFieldAfterTheWarningPostsNoCrawlersForTooLong() {
            Post("StartWavesRequested");
            Run(20f);
            Assert.DoesNotContain("NoCrawlersForTooLong", posted);
            // Nothing is posted in the first 20 seconds, and exactly once by 45 seconds, so the
            // notification is not repeated within that window.
            Run(25f);
            Assert.Equal(1, Count("NoCrawlersForTooLong"));
        }
    }
}
