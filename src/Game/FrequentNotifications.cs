/*
 * Holds string ids for game events that are posted often, and one static NotificationSystem that
 * handles every handler and post call. Since the system is static and created once, all callers
 * share the same handlers. Posting can be done in one step, with Post taking an id. It can also be
 * done in two steps: Start returns a NotificationInstance for an id, and the Post overload taking
 * an instance posts it.
 */
using Common.Notification;

namespace Game {
    /**
    @brief A set of notification id constants that are posted frequently
    */
    public static class FrequentNotifications {
        /// <summary>
        /// The string value, not the constant's name, is what gets posted. Each defender kind has a
        /// normal id and a critical id. Only the melee critical id keeps the word "Attacked" in its
        /// name and value.
        /// </summary>
        public const string DEFENDER_MELEE_ATTACKED = "DefenderMeleeAttacked";
        public const string DEFENDER_MELEE_ATTACKED_CRITICAL = "DefenderMeleeAttackedCritical";

        public const string DEFENDER_FIRE_MAGE_ATTACKED = "DefenderFireMageAttacked";
        public const string DEFENDER_FIRE_MAGE_CRITICAL = "DefenderFireMageCritical";

        public const string DEFENDER_FROST_MAGE_ATTACKED = "DefenderFrostMageAttacked";
        public const string DEFENDER_FROST_MAGE_CRITICAL = "DefenderFrostMageCritical";

        public const string DEFENDER_SPARK_MAGE_ATTACKED = "DefenderSparkMageAttacked";
        public const string DEFENDER_SPARK_MAGE_CRITICAL = "DefenderSparkMageCritical";

        public const string DEFENDER_CHAOS_MAGE_ATTACKED = "DefenderChaosMageAttacked";
        public const string DEFENDER_CHAOS_MAGE_CRITICAL = "DefenderChaosMageCritical";

        public const string DEFENDER_STORM_KNIGHT_ATTACKED = "DefenderStormKnightAttacked";
        public const string DEFENDER_STORM_KNIGHT_CRITICAL = "DefenderStormKnightCritical";

        /// <summary>
        /// Projectile impacts come in a normal and a critical form, for fire and frost only.
        /// </summary>
        public const string FIRE_PROJECTILE_IMPACT = "FireProjectileImpact";
        public const string FIRE_PROJECTILE_CRITICAL_IMPACT = "FireProjectileCriticalImpact";

        public const string FROST_PROJECTILE_IMPACT = "FrostProjectileImpact";
        public const string FROST_PROJECTILE_CRITICAL_IMPACT = "FrostProjectileCriticalImpact";

        /// <summary>
        /// Flying units are told apart by a number from 1 to 4, with no critical variants.
        /// </summary>
        public const string FLYING_1_ATTACKED = "Flying1Attacked";
        public const string FLYING_2_ATTACKED = "Flying2Attacked";
        public const string FLYING_3_ATTACKED = "Flying3Attacked";
        public const string FLYING_4_ATTACKED = "Flying4Attacked";

        public const string FLYING_1_PROJECTILE_IMPACT = "Flying1ProjectileImpact";
        public const string FLYING_2_PROJECTILE_IMPACT = "Flying2ProjectileImpact";
        public const string FLYING_3_PROJECTILE_IMPACT = "Flying3ProjectileImpact";
        public const string FLYING_4_PROJECTILE_IMPACT = "Flying4ProjectileImpact";

        public const string CRAWLER_ATTACKED = "CrawlerAttacked";

        /// <summary>
        /// Each effect is split into a REQUEST_ id plus, for freeze and chill, a separate id aimed
        /// at the crawler that is affected.
        /// </summary>
        public const string REQUEST_FREEZE_EFFECT = "RequestFreezeEffect";
        public const string FREEZE_CRAWLER = "FreezeCrawler";

        /// <summary>
        /// The value "DamageAllEffectCrawler" does not match the constant's name, so anything
        /// comparing raw strings must use this value.
        /// </summary>
        public const string DAMAGE_ALL_EFFECT_TO_CRAWLER = "DamageAllEffectCrawler";

        public const string REQUEST_SHOCK_EFFECT = "RequestShockEffect";

        public const string REQUEST_CHILL_EFFECT = "RequestChillEffect";
        public const string SLOW_CRAWLER = "SlowCrawler";

        public const string REQUEST_HEAL_EFFECT = "RequestHealEffect";
        public const string REQUEST_HEAL_AREA_EFFECT = "RequestHealAreaEffect";

        public const string REQUEST_UPGRADE_EFFECT = "RequestUpgradeEffect";

        public const string DESTROYER_ATTACKED = "DestroyerAttacked";
        public const string DESTROYER_ATTACKED_RANGED = "DestroyerAttackedRanged";

        /// <summary>
        /// UNIT_DIED is posted separately from the defender and destroyer deaths.
        /// </summary>
        public const string DEFENDER_DIED = "DefenderDied";
        public const string UNIT_DIED = "UnitDied";
        public const string DESTROYER_DIED = "DestroyerDied";

        public const string CRAWLER_INSTANTIATED = "CrawlerInstantiated";
        public const string CRAWLER_DIED = "CrawlerDied";
        public const string CRAWLER_REACHED_GOAL = "CrawlerReachedGoal";
        public const string NO_CRAWLERS_FOR_TOO_LONG = "NoCrawlersForTooLong";

        public const string LEVEL_WARNING_STARTED = "LevelWarningStarted";
        public const string LEVEL_WARNING_ENDED = "LevelWarningEnded";

        public const string BUILDING_RECOVERED = "BuildingRecovered";
        public const string BUILDING_UNIT_RECOVERED = "BuildingUnitRecovered";

        public const string ADD_WORLD_RESOURCE = "AddWorldResource";
        public const string WORLD_RESOURCE_CHANGED = "WorldResourceChanged";

        /// <summary>
        /// Most ids here come in request/result pairs, such as OPEN_ and BUILDING_OPTIONS_OPENED.
        /// UPGRADE_BUILDING_BUT_CANT_AFFORD is the failure case of UPGRADE_BUILDING.
        /// </summary>
        public const string OPEN_BUILDING_OPTIONS = "OpenBuildingOptions";
        public const string BUILDING_OPTIONS_OPENED = "BuildingOptionsOpened";
        public const string CLOSE_BUILDING_OPTIONS = "CloseBuildingOptions";
        public const string UPGRADE_BUILDING = "UpgradeBuilding";
        public const string UPGRADE_BUILDING_BUT_CANT_AFFORD = "UpgradeBuildingButCantAfford";
        public const string RECOVER_BUILDING = "RecoverBuilding";
        public const string ACTIVATE_RALLY_SETTING = "ActivateRallySetting";
        public const string DEACTIVATE_RALLY_SETTING = "DeactivateRallySetting";

        public const string LEVEL_LOADED = "LevelLoaded";
        public const string RECLAIM_OBJECTS = "ReclaimObjects";

        public const string BUTTON_CLICKED = "ButtonClicked";

        public const string SPELL_READY = "SpellReady";

        /// <summary>
        /// Created once when the class is first used and never replaced. Every method below
        /// delegates to this single instance.
        /// </summary>
        private static readonly NotificationSystem system 
            = new NotificationSystem();

        /// <summary>
        /// A handler added here receives posts from every caller of this class, because the system
        /// is shared.
        /// </summary>
        public static void AddHandler(NotificationHandler handler) {
            system.AddHandler(handler);
        }
        public static void RemoveHandler(NotificationHandler handler) {
            system.RemoveHandler(handler);
        }

        /// <summary>
        /// Posts the id as it is, with no check that it is one of the constants above.
        /// </summary>
        public static void Post(string notificationId) {
            system.Post(notificationId);
        }

        /// <summary>
        /// Returns an instance without posting it; it reaches handlers only when passed to
        /// Post(NotificationInstance).
        /// </summary>
        public static NotificationInstance Start(string notificationId) {
            return system.Start(notificationId);
        }
        public static void Post(NotificationInstance notification) {
            system.Post(notification);
        }
    }
}
