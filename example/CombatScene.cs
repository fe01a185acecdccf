/*
 * Builds the level's combat world in code: the map, units, combat managers, pools and level end
 * screens. Level parses the Tiled map and lays out slots and road, fills UnitManager from the
 * Units data, then calls Build and BuildingPool with the same camera and UnitManager. Every
 * component goes on through SceneBuilder.Add with name/value pairs, and objects reach each other
 * either as values passed in or through scene.Find by root name. Pooled prefabs come from
 * EngineHost.Prefab and are grouped by Pool into one PrefabManager per pool. The small private
 * helpers at the end give each kind of prefab its standard component stack.
 */
using System.Collections.Generic;
using Game;
using Game.Level;
using Game.Tile;
using UnityEngine;
using Velrivex.Xml;

namespace Example {
    /// <summary>
    /// The combat world of the level scene: the managers the game finds by name, their pools, the unit prefabs
    /// (by unit type) and unit views (by unit name) UnitManager serves, and the level end screens.
    /// </summary>
    public static class CombatScene {
        /// <summary>
        /// One layer name shared by the slot and building touch processors, the world camera rig
        /// and the combat input layers; ControlsScene takes it as its LEVEL_LAYER, so HUD buttons
        /// sit on this layer too.
        /// </summary>
        public const string BUILDING_INPUT_LAYER = "BuildingInputLayer";

        /// <summary>
        /// Each name becomes one pooled effect prefab, in this order, through Effect in Build.
        /// </summary>
        static readonly string[] EFFECTS = {
            "DiePuff", "HitEffectBlueSmall", "HitEffectCritical", "HitEffectElectricity", "HitEffectElectricityCritical",
            "HitEffectDarkExplosion", "HitEffectDarkExplosionCritical", "HitEffectMeleeElectric",
            "HitEffectMeleeElectricCritical", "HitEffectSpriteExplosion", "HitEffectSpriteExplosionCritical",
            "HitEffectFrost", "HitEffectFrostCritical", "HitEffectFlying1", "HitEffectFlying2", "HitEffectFlying3",
            "HitEffectFlying4Sprite", "HitEffectRedSmall", "SmallExplosion", "Shock", "Chill", "HealVfx", "HealAreaVfx",
            "UpgradeVfx", "HitEffectDestroyerMelee", "HitEffectDestroyerRanged", "RedSkull"
        };

        /// <summary>
        /// The level's world: the map baked from the Tiled file as the editor does (slots, road, markers, path table),
        /// UnitManager with the unit data, the level processor, and the combat managers and building pool.
        /// </summary>
        public static void Level(SceneBuilder scene) {
            // LevelObjectsManager and PathManager are created before the parser, because the
            // parser receives PathManager as a value.
            SceneBuilder.Add<LevelObjectsManager>(scene.Root("LevelObjectsManager"));
            PathManager pathManager = SceneBuilder.Add<PathManager>(scene.Root("PathManager"));
            // The slot prefab is set up with tap input on the building layer and a box collider,
            // which is also its touch bounds; ControlsScene later resizes that box on every slot
            // it finds under the parser.
            GameObject slot = EngineHost.Prefab("EmptySlot");
            SceneBuilder.Add<TouchInputProcessor>(slot, "inputLayerName", BUILDING_INPUT_LAYER,
                "inputLayerNameList", new List<string>(), "referenceCameraName", ScreensScene.WORLD_CAMERA);
            SceneBuilder.Add<BoundedTapProcessor>(slot, "touchBounds", new Collider[] { SceneBuilder.Add<BoxCollider>(slot) });
            SceneBuilder.Add<EmptySlot>(slot);
            GameObject road = EngineHost.Prefab("Road");
            SceneBuilder.Add<tk2dSprite>(road).SetSprite("Road");
            // The enemy start and goal markers are built by View, so each carries a SwarmItem.
            TileMapParser parser = SceneBuilder.Add<TileMapParser>(scene.Root("TileMapParser"), "pathManager", pathManager,
                "emptySlotPrefab", slot, "roadPrefab", road, "enemyStartView", View("EnemyStart"), "enemyGoalView", View("EnemyGoal"));
            // The map is set first and objects are instantiated second; TileMapDimension and
            // TileMapBounds are read further down only after both calls.
            parser.SetTileMap(TmxReader.Read(Data("Map").text));
            parser.InstantiateObjects();

            // One unit view per child of the Units data's Root node, named by its name attribute
            // and in document order; UnitManager gets the same Units asset as its unitDataXml.
            GameObject units = scene.Root("UnitManager");
            List<GameObject> views = new List<GameObject>();
            foreach (AgXmlNode unit in Nodes("Units")) {
                views.Add(UnitView(unit.GetAttribute("name")));
            }
            // Two pools live under UnitManager: "Units" holds the five typed prefabs from
            // UnitPrefabs, and "UnitViews" holds the per-name views built above.
            UnitManager unitManager = SceneBuilder.Add<UnitManager>(units,
                "unitPrefabManager", Pool(SceneBuilder.Child("Units", units), UnitPrefabs()),
                "unitViewPrefabManager", Pool(SceneBuilder.Child("UnitViews", units), views.ToArray()),
                "unitDataXml", Data("Units"), "tileMapDimension", parser.TileMapDimension);

            GameObject processor = scene.Root("LevelProcessor");
            // LevelData gets the LevelPreloader added to the same LevelProcessor object.
            SceneBuilder.Add<LevelData>(processor, "preloader", SceneBuilder.Add<LevelPreloader>(processor));
            SceneBuilder.Add<LevelProgression>(processor, "levelProgressionXml", Data("LevelProgression"));

            // The world camera is bounded by the map's bounds and receives the building input
            // layer; Build and the out-of-view manager share this same camera.
            Camera camera = ScreensScene.WorldCameraRig(scene, BUILDING_INPUT_LAYER, parser.TileMapBounds);
            SceneBuilder.Add<Camera2DVisibleBounds>(camera.gameObject);
            Build(scene, unitManager, camera);
            // Building ids are read from the id attribute of each child of the Buildings data's
            // Root node; the same asset is handed to the pool as buildingDataXml.
            List<string> buildings = new List<string>();
            foreach (AgXmlNode building in Nodes("Buildings")) {
                buildings.Add(building.GetAttribute("id"));
            }
            BuildingPool(scene, Data("Buildings"), buildings.ToArray());
        }

        /// <summary>
        /// Resources.Load returns null when Data/&lt;name&gt; is missing, so every caller that
        /// reads .text would then throw a NullReferenceException.
        /// </summary>
        static TextAsset Data(string name) {
            return (TextAsset)Resources.Load("Data/" + name, typeof(TextAsset));
        }

        static IEnumerable<AgXmlNode> Nodes(string data) {
            // Parses the asset again on every call and returns only the children of the first Root
            // node it finds.
            return new AgXmlReader().Read(Data(data).text).FindFirstNodeInChildren("Root").Children;
        }

        /// <summary>Adds the combat managers; the level's UnitManager is the one defenders are requested from.</summary>
        public static void Build(SceneBuilder scene, UnitManager unitManager, Camera camera) {
            // The HUD camera is published under the query id GetWorldHudCamera rather than handed
            // to anything here.
            GameObject hudCamera = scene.Root("WorldHudCamera");
            SceneBuilder.Add<Camera>(hudCamera);
            SceneBuilder.Add<CameraQueryResolver>(hudCamera, "queryId", "GetWorldHudCamera");

            GameObject layers = scene.Root("CombatInputLayers");
            // The level end screens are modal: no touch reaches the level under them.
            foreach (string layer in new[] { BUILDING_INPUT_LAYER, LevelCompleteManager.LAYER_NAME, LevelFailManager.LAYER_NAME }) {
                SceneBuilder.Add<InputLayer>(SceneBuilder.Child(layer, layers), "modal", layer != BUILDING_INPUT_LAYER);
            }

            // CrawlerDiscoveryManager is looked up by name, so it must already exist in the scene
            // before Build runs.
            CrawlerManager crawlers = SceneBuilder.Add<CrawlerManager>(scene.Root("CrawlerManager"), "discoveryManager",
                scene.Find("CrawlerDiscoveryManager").GetComponent<CrawlerDiscoveryManagerView>());
            SceneBuilder.Add<LevelPerformanceManager>(scene.Root("LevelPerformanceManager"));
            SceneBuilder.Add<UnitUpgradesManager>(scene.Root("UnitUpgradesManager"));
            // The DefenderManager and CrawlerManager made here are the same instances the splash
            // damage handler receives further down.
            DefenderManager defenders = SceneBuilder.Add<DefenderManager>(scene.Root("DefenderManager"), "unitManager", unitManager);
            GameObject combatSystem = scene.Root("CombatSystem");
            // CombatSession is a pooled prefab; its PrefabManager sits on the CombatSystem object
            // beside the CombatSystem component.
            GameObject session = EngineHost.Prefab("CombatSession");
            SceneBuilder.Add<CombatSession>(session);
            Pool(combatSystem, session);
            SceneBuilder.Add<CombatSystem>(combatSystem);

            GameObject life = scene.Root("PlayerLife");
            SceneBuilder.Add<PlayerLife>(life, "textMesh", SceneBuilder.Add<tk2dTextMesh>(life));
            // The bank object carries the notification system, the bank and the world resource
            // together; ControlsScene later adds its view to this same object.
            GameObject bank = scene.Root("WorldResourceBank");
            SceneBuilder.Add<NotificationSystemComponent>(bank);
            SceneBuilder.Add<ResourceBank>(bank);
            SceneBuilder.Add<WorldResource>(bank);
            // Each acquired-resource popup removes itself after a duration of 1 and is served from
            // its own pool.
            GameObject acquired = EngineHost.Prefab("AcquiredResourceView");
            SceneBuilder.Add<TimedKill>(acquired, "duration", 1f);
            SceneBuilder.Add<AcquiredResourceView>(acquired, "valueText", SceneBuilder.Add<tk2dTextMesh>(acquired));
            SceneBuilder.Add<AcquiredResourceManager>(scene.Root("AcquiredResourceManager"), "prefabManager",
                Pool(scene.Root("AcquiredResourcePool"), acquired));

            GameObject effects = scene.Root("EffectsManager");
            List<GameObject> effectPrefabs = new List<GameObject>();
            foreach (string name in EFFECTS) {
                effectPrefabs.Add(Effect(name));
            }
            // The pool and EffectsManager share the EffectsManager object; the prefabs keep the
            // EFFECTS order.
            Pool(effects, effectPrefabs.ToArray());
            SceneBuilder.Add<EffectsManager>(effects);
            // Six projectile kinds share one pool under ProjectilePool.
            SceneBuilder.Add<ProjectileManager>(scene.Root("ProjectileManager"), "pool", Pool(scene.Root("ProjectilePool"),
                Projectile("FireProjectile"), Projectile("FrostProjectile"), Projectile("Flying1Projectile"),
                Projectile("Flying2Projectile"), Projectile("Flying3Projectile"), Projectile("Flying4Projectile")));
            GameObject damage = scene.Root("DamageHandlers");
            SceneBuilder.Add<SplashDamageHandler>(damage, "crawlerManager", crawlers, "defenderManager", defenders);
            SceneBuilder.Add<DirectDamageHandler>(damage);
            // SlowedFrost is built with Effect, so it has a timed kill and particles; the four
            // freeze views are plain Views without a timed kill.
            SceneBuilder.Add<UnitStatusEffectManager>(scene.Root("UnitStatusEffectManager"), "statusEffectViewManager",
                Pool(scene.Root("StatusEffectViewPool"), Effect("SlowedFrost"), View("FreezeViewSmall"),
                    View("FreezeViewMedium"), View("FreezeViewLarge"), View("FreezeViewMonstrous")));
            // The indicator's arrow child is its view; indicators are pooled and tracked against
            // the world camera passed in.
            GameObject indicator = EngineHost.Prefab("OutOfViewIndicator");
            SceneBuilder.Add<CrawlerOutOfViewIndicator>(indicator, "view", SceneBuilder.Child("Arrow", indicator));
            SceneBuilder.Add<CrawlerOutOfViewManager>(scene.Root("CrawlerOutOfViewManager"), "worldCamera",
                camera, "prefabManager", Pool(scene.Root("OutOfViewPool"), indicator));

            // The complete screen's parts all hang under LevelCompleteRoot: three star sprites and
            // three star effects in matching order, the shards display and one firework.
            GameObject complete = scene.Root("LevelComplete");
            GameObject completeRoot = SceneBuilder.Child("LevelCompleteRoot", complete);
            SceneBuilder.Add<LevelCompleteManager>(complete, "view", SceneBuilder.Add<LevelCompleteView>(complete,
                "viewRoot", completeRoot, "continueButton", SceneBuilder.Child("Continue", completeRoot),
                "starSprites", new tk2dBaseSprite[] { Sprite(completeRoot, "Star1"), Sprite(completeRoot, "Star2"),
                    Sprite(completeRoot, "Star3") },
                "starEffects", new[] { Particles(completeRoot, "StarEffect1"), Particles(completeRoot, "StarEffect2"),
                    Particles(completeRoot, "StarEffect3") }, "softCurrencyView", SceneBuilder.Child("Shards", completeRoot),
                "softCurrencyTextMesh", SceneBuilder.Add<tk2dTextMesh>(SceneBuilder.Child("ShardsText", completeRoot)),
                "fireworks", new[] { SceneBuilder.Add<LevelCompleteFireworks>(SceneBuilder.Child("Fireworks", completeRoot),
                    "particleSystem", Particles(completeRoot, "Firework")) }));
            // The fail view gets its two buttons in this order: Replay first, then ToLevelSelect.
            GameObject fail = scene.Root("LevelFail");
            GameObject failRoot = SceneBuilder.Child("LevelFailRoot", fail);
            SceneBuilder.Add<LevelFailManager>(fail, "view", SceneBuilder.Add<LevelFailView>(fail, "viewRoot", failRoot,
                "graphicSprite", Sprite(failRoot, "LevelFailGraphic"),
                "buttons", new[] { SceneBuilder.Child("Replay", failRoot), SceneBuilder.Child("ToLevelSelect", failRoot) }));
        }

        /// <summary>The building pool: the "Building" prefab with its two respawn bars, and a view per building level.</summary>
        public static BuildingPool BuildingPool(SceneBuilder scene, TextAsset buildingData, params string[] buildingIds) {
            // A single Building prefab serves every building id; the box collider added here is
            // both its touch bounds and its boundsShape, and ControlsScene later shrinks it.
            GameObject building = EngineHost.Prefab("Building");
            SceneBuilder.Add<TouchInputProcessor>(building, "inputLayerName", BUILDING_INPUT_LAYER,
                "inputLayerNameList", new List<string>(), "referenceCameraName", ScreensScene.WORLD_CAMERA);
            SceneBuilder.Add<BoundedTouchProcessor>(building, "touchBounds",
                new Collider[] { SceneBuilder.Add<BoxCollider>(building) });
            SceneBuilder.Add<SphereCollider>(building);
            // The two respawn bars are passed in index order, RespawnBar0 first.
            SceneBuilder.Add<Building>(building, "boundsShape", building.GetComponent<BoxCollider>(),
                "respawnControllers", new[] { RespawnBar(building, "RespawnBar0"), RespawnBar(building, "RespawnBar1") });
            List<GameObject> views = new List<GameObject>();
            foreach (string id in buildingIds) {
                // Every id gets exactly four level views, named and sprited id followed by the
                // level; for example, two ids give eight views, from id1 to id4 for each.
                for (int level = 1; level <= 4; ++level) {
                    GameObject view = EngineHost.Prefab(id + level);
                    SceneBuilder.Add<BuildingView>(view, "sprites", new[] { Sprite(view, id + level) });
                    views.Add(view);
                }
            }
            GameObject pool = scene.Root("BuildingPool");
            return SceneBuilder.Add<BuildingPool>(pool, "buildingManager", Pool(SceneBuilder.Child("Buildings", pool), building),
                "buildingViewManager", Pool(SceneBuilder.Child("BuildingViews", pool), views.ToArray()),
                "buildingDataXml", buildingData);
        }

        /// <summary>The unit prefabs UnitManager requests by unit type.</summary>
        public static GameObject[] UnitPrefabs() {
            // Both defender types share one defender tree asset; only the melee-ranged crawler
            // uses the crawler tree.
            TextAsset defenderTree = (TextAsset)Resources.Load("Data/Trees/DefenderTree", typeof(TextAsset));
            TextAsset crawlerTree = (TextAsset)Resources.Load("Data/Trees/CrawlerTree", typeof(TextAsset));
            // Unlike Crawler<T>, this crawler gets the base CrawlerBehaviour driven by a
            // BananaTreeBehaviour on the same object.
            GameObject meleeRanged = Unit("MeleeRangedCrawler");
            Crawler(meleeRanged);
            SceneBuilder.Add<CrawlerBehaviour>(meleeRanged, "bananaTree",
                SceneBuilder.Add<BananaTree.BananaTreeBehaviour>(meleeRanged, "treeData", crawlerTree));
            // Five prefabs in the order Melee, Ranged, Crawler, FlyingCrawler, MeleeRangedCrawler.
            return new[] { Defender("Melee", defenderTree), Defender("Ranged", defenderTree), Crawler<GroundCrawlerBehaviour>("Crawler"),
                Crawler<FlyingCrawlerBehaviour>("FlyingCrawler"), meleeRanged };
        }

        /// <summary>
        /// Every unit view gets all twenty of these clips, whatever the unit.
        /// </summary>
        static readonly string[] CLIPS = {
            "Idle", "WalkDown", "WalkUp", "WalkRight", "WalkLeft", "AttackDown", "AttackUp", "AttackRight", "AttackLeft",
            "AttackDownRanged", "AttackUpRanged", "AttackRightRanged", "AttackLeftRanged", "AttackReadyDown", "AttackReadyUp",
            "AttackReadyRight", "AttackReadyLeft", "AttackReady", "AttackReadyRanged", "Die"
        };

        /// <summary>A unit view, requested by the unit's name: a blank sprite and its animation clips, its centre and
        /// body sphere.</summary>
        public static GameObject UnitView(string unitName) {
            GameObject view = EngineHost.Prefab(unitName);
            tk2dSpriteAnimation library = new tk2dSpriteAnimation();
            // Since && binds tighter than ||, the test reads (Attack and not AttackReady) or Die.
            // So AttackLeftRanged and Die play Once, while AttackReadyRanged, Idle and the Walk
            // clips Loop.
            library.clips = System.Array.ConvertAll(CLIPS, clip => new tk2dSpriteAnimationClip { name = clip,
                wrapMode = clip.StartsWith("Attack") && !clip.StartsWith("AttackReady") || clip == "Die"
                    ? tk2dSpriteAnimationClip.WrapMode.Once : tk2dSpriteAnimationClip.WrapMode.Loop });
            Transform center = SceneBuilder.Child("Center", view).transform;
            // The centre sits 0.05 above the view's origin, matching the 0.05 radius of its body
            // sphere.
            center.localPosition = new Vector3(0, 0.05f, 0);
            SceneBuilder.Add<UnitView>(view, "center", center, "sprite", Sprite(view, unitName),
                "animator", SceneBuilder.Add<tk2dSpriteAnimator>(view, "Library", library),
                "physicalSphere", SceneBuilder.Add<SphereCollider>(view, "radius", 0.05f));
            return view;
        }

        /// <summary>
        /// This is the component stack shared by defenders and crawlers alike; the life bar's fill
        /// sprite scales with this unit's own Life.
        /// </summary>
        static GameObject Unit(string type) {
            GameObject unit = EngineHost.Prefab(type);
            SceneBuilder.Add<NotificationSystemComponent>(unit);
            SceneBuilder.Add<TileTransform>(unit);
            SceneBuilder.Add<TileRange>(unit);
            Life life = SceneBuilder.Add<Life>(unit);
            SceneBuilder.Add<Unit>(unit);
            SceneBuilder.Add<Combat>(unit);
            SceneBuilder.Add<PathCrawler>(unit);
            GameObject bar = SceneBuilder.Child("LifeBar", unit);
            SceneBuilder.Add<LifeView>(bar, "life", life, "scaleTarget", Sprite(bar, "LifeBarFill").transform);
            return unit;
        }

        static GameObject Defender(string type, TextAsset tree) {
            GameObject unit = Unit(type);
            SceneBuilder.Add<Rally>(unit);
            // HealOverTime works on the Life that Unit added.
            SceneBuilder.Add<HealOverTime>(unit, "life", unit.GetComponent<Life>());
            SceneBuilder.Add<Defender>(unit, "behaviour", SceneBuilder.Add<BananaTree.BananaTreeBehaviour>(unit, "treeData", tree),
                "attackRangeSphere", SceneBuilder.Add<SphereCollider>(SceneBuilder.Child("AttackRange", unit), "radius", 0.1f));
            return unit;
        }

        static GameObject Crawler<T>(string type) where T : CrawlerBehaviour {
            GameObject unit = Unit(type);
            Crawler(unit);
            // T is added after Crawler, so each subtype sits beside the Crawler component.
            SceneBuilder.Add<T>(unit);
            return unit;
        }

        static void Crawler(GameObject unit) {
            // The flag is true only for a GameObject named MeleeRangedCrawler. It depends on the
            // object's name, not on which caller added the Crawler.
            SceneBuilder.Add<Crawler>(unit, "canAttackRanged", unit.name == "MeleeRangedCrawler");
        }

        static RespawnBarController RespawnBar(GameObject building, string name) {
            GameObject bar = SceneBuilder.Child(name, building);
            // The Fill child belongs to the respawn bar object, not to its Bar child, and it is
            // the transform the RatioBar drives.
            RatioBar ratio = SceneBuilder.Add<RatioBar>(SceneBuilder.Child("Bar", bar), "fill", SceneBuilder.Child("Fill", bar).transform);
            // Every respawn bar gets a duration of 5.
            return SceneBuilder.Add<RespawnBarController>(bar, "bar", ratio, "duration", 5f);
        }

        static GameObject Effect(string name) {
            // Effects build on View, so each pooled effect also carries a SwarmItem.
            GameObject effect = View(name);
            SceneBuilder.Add<TimedKill>(effect, "duration", 1f);
            SceneBuilder.Add<ParticleSystemEffect>(effect, "particleSystem", SceneBuilder.Add<ParticleSystem>(effect));
            return effect;
        }

        static GameObject Projectile(string name) {
            GameObject projectile = EngineHost.Prefab(name);
            // All projectiles share a velocity of 2, and their particle system serves as their
            // view.
            SceneBuilder.Add<AttackProjectile>(projectile, "velocity", 2f, "view", SceneBuilder.Add<ParticleSystem>(projectile));
            return projectile;
        }

        static GameObject View(string name) {
            GameObject view = EngineHost.Prefab(name);
            SceneBuilder.Add<SwarmItem>(view);
            return view;
        }

        static tk2dSprite Sprite(GameObject parent, string name) {
            // The sprite goes on a child named after the sprite plus "Sprite"; for example, Road
            // would give RoadSprite.
            tk2dSprite sprite = SceneBuilder.Add<tk2dSprite>(SceneBuilder.Child(name + "Sprite", parent));
            sprite.SetSprite(name);
            return sprite;
        }

        static ParticleSystem Particles(GameObject parent, string name) {
            return SceneBuilder.Add<ParticleSystem>(SceneBuilder.Child(name, parent));
        }

        static PrefabManager Pool(GameObject go, params GameObject[] prefabs) {
            // Pools hold the prefabs in the order given, through one PrefabManager on the given
            // object.
            return SceneBuilder.Add<PrefabManager>(go, "prefabs", prefabs);
        }
    }
}
