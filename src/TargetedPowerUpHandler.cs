/*
 * Carries out the three targeted spells once a position has been chosen. LevelLoaded caches the
 * tile map dimension used for range queries. Fireblast posts a shock effect and deals splash
 * damage. Chill posts an effect, gathers crawlers within range and posts a slow notification for
 * each one. Heal posts an area effect, heals defenders within range and hides their life displays.
 * Spell strengths come from powerUpDataManager at each spell's current level. Life displays are
 * shown when Heal is selected and hidden when the heal executes or its targeting is cancelled.
 */
using Common;
using Common.Notification;
using Game;
using Game.CrawlerNamespace.Processors;
using UnityEngine;

public class TargetedPowerUpHandler : MonoBehaviour, NotificationHandler
{
    // Shock = Fireblast
    private const int FIREBLAST_SPLASH_TILE_DISTANCE = 3;
    private const string DAMAGE = "Damage";

    // Chill
    private const int CHILL_TILE_DISTANCE = 3;
    private const string DURATION = "Duration";
    private const string SPEED_PENALTY = "SpeedPenalty";
    private const string ATTACK_RATE_PENALTY = "AttackRatePenalty";

    // Heal
    private const int HEAL_TILE_RADIUS = 3;
    private const string HEAL_VALUE = "HealValue";

    [SerializeField]
    private CrawlerManager crawlerManager;

    [SerializeField]
    private DefenderManager defenderManager;

    [SerializeField]
    private SplashDamageHandler splashDamageHandler;

    [SerializeField]
    private NonConsumablePowerUpDataManager powerUpDataManager;        

    private Game.Tile.TileMapDimension dimension;
    /// <summary>
    /// Reused for every Chill cast, so it is cleared before each query.
    /// </summary>
    private AccumulateCrawlerProcessor accumulator = new AccumulateCrawlerProcessor();
    /// <summary>
    /// Its HealValue is set just before each use.
    /// </summary>
    private HealProcessor healProcessor;

    /// <summary>
    /// Processors with no fields, shared by every instance.
    /// </summary>
    private static readonly Processor<Defender> SHOW_LIFE_PROCESSOR = new ShowLifeProcessor();
    private static readonly Processor<Defender> HIDE_LIFE_PROCESSOR = new HideLifeProcessor();

    private void Awake()
    {
        Assertion.AssertNotNull(crawlerManager);
        Assertion.AssertNotNull(defenderManager);
        Assertion.AssertNotNull(splashDamageHandler);
        Assertion.AssertNotNull(powerUpDataManager);

        healProcessor = new HealProcessor();

        NotificationSystem.GetInstance().AddHandler(this);
    }

    private void OnDestroy()
    {
        NotificationSystem.GetInstance().RemoveHandler(this);
    }

    public string GetNotificationHandlerId()
    {
        return "TargetedPowerUpHandler";
    }

    public void HandleNotification(Notification notification)
    {
        switch (notification.GetId())
        {
            case "LevelLoaded":
                {
                    TileMapParser tileMapParser = Utils.GetComponent<TileMapParser>("TileMapParser");
                    Assertion.AssertNotNull(tileMapParser);
                    // Chill and Heal need this dimension for their range queries; it stays unset
                    // until a LevelLoaded arrives.
                    dimension = tileMapParser.TileMapDimension;

                    break;
                }
            case "ExecuteShockPowerUp":
                ExecuteFireblast(notification);
                break;
            case "ExecuteChillPowerUp":
                ExecuteChillPowerUp(notification);
                break;
            case "HealPowerUpSelected":
                ShowDefenderLifeView();
                break;
            case "TargettingCancelled":
                CheckHideLifeView(notification);
                break;
            case "ExecuteHealPowerUp":
                ExecuteHealPowerUp(notification);
                break;
        }
    }

    private void ExecuteFireblast(Notification notification)
    {
        //Fireblast effect
        Vector3 position = notification.GetParameter<Vector3>("Position");
        NotificationInstance shockEffectNotification = NotificationInstance.Borrow("RequestShockEffect");
        shockEffectNotification.AddParameter("Position", position);
        FrequentNotifications.Post(shockEffectNotification);

        // Damage is read at the time of the cast from Fireblast's current level, so a level-up
        // applies to the next cast.
        int powerUpDamage = powerUpDataManager.GetIntProperty("Fireblast", DAMAGE);

        // The splash radius is three tiles at every level.
        splashDamageHandler.DealSplashDamage(position, powerUpDamage, FIREBLAST_SPLASH_TILE_DISTANCE);
    }

    private void ExecuteChillPowerUp(Notification notification)
    {
        Assertion.AssertNotNull(dimension);

        //Invoke ChillEffect
        Vector3 position = notification.GetParameter<Vector3>("Position");
        NotificationInstance chillEffect = NotificationInstance.Borrow("RequestChillEffect");
        chillEffect.AddParameter("Position", position);
        FrequentNotifications.Post(chillEffect);

        //Slow affected crawlers
        accumulator.Clear();
        crawlerManager.ProcessCrawlersInRange(dimension, position, CHILL_TILE_DISTANCE, accumulator);

        // The three values are read once before the loop, so every crawler hit by one cast gets
        // the same penalties.
        float chillDuration = powerUpDataManager.GetFloatProperty("Chill", DURATION);
        int chillSpeedPenalty = powerUpDataManager.GetIntProperty("Chill", SPEED_PENALTY);
        float chillAttackRatePenalty = powerUpDataManager.GetFloatProperty("Chill", ATTACK_RATE_PENALTY);
        for (int i = 0; i < accumulator.Count; ++i)
        {
            Crawler crawler = accumulator.GetAt(i);
            SlowCrawler(crawler, chillDuration, chillSpeedPenalty, chillAttackRatePenalty);
        }
    }

    private void SlowCrawler(Crawler crawler, float duration, int speedPenalty, float attackRatePenalty)
    {
        NotificationInstance notification = FrequentNotifications.Start("SlowCrawler");
        notification.AddParameter("UnitObject", crawler.CachedUnit);
        notification.AddParameter("SlowDuration", duration);
        notification.AddParameter("SlowSpeedPenalty", speedPenalty);
        notification.AddParameter("SlowAttackRatePenalty", attackRatePenalty);
        FrequentNotifications.Post(notification);
    }

    private void ShowDefenderLifeView()
    {
        defenderManager.ProcessDefenders(SHOW_LIFE_PROCESSOR);
    }

    private void ExecuteHealPowerUp(Notification notification)
    {
        Vector3 position = notification.GetParameter<Vector3>("Position");

        NotificationInstance healEffectNotification = FrequentNotifications.Start("RequestHealAreaEffect");
        // z is changed before both uses, so the range query below also receives this z.
        position.z = ZLayers.WORLD_UI;
        healEffectNotification.AddParameter("Position", position);
        FrequentNotifications.Post(healEffectNotification);

        healProcessor.HealValue = powerUpDataManager.GetIntProperty("Heal", HEAL_VALUE);
        defenderManager.ProcessDefendersInRange(dimension, position, HEAL_TILE_RADIUS, healProcessor);

        // Hides the displays that were shown when Heal was selected.
        HideDefendersLifeView();
    }

    private void HealDefender(Defender defender, int healValue)
    {
        // Dead defenders get neither the effect nor healing.
        if (!defender.IsAlive())
        {
            return;
        }

        NotificationInstance healEffectNotification = FrequentNotifications.Start("RequestHealEffect");
        // Passes a zero position together with the defender's transform as the parent.
        healEffectNotification.AddParameter("Position", VectorUtils.ZERO);
        healEffectNotification.AddParameter("TransformParent", defender.SelfTransform);
        FrequentNotifications.Post(healEffectNotification);

        defender.Heal(healValue);
    }

    private void CheckHideLifeView(Notification notification)
    {
        string notificationOnTargetSelect = notification.GetParameter<string>("NotificationOnTargetSelect");

        // Only a cancelled heal targeting had shown life displays, so other cancellations leave
        // them alone.
        if ("ExecuteHealPowerUp".Equals(notificationOnTargetSelect))
        {
            HideDefendersLifeView();
        }
    }

    private void HideDefendersLifeView()
    {
        defenderManager.ProcessDefenders(HIDE_LIFE_PROCESSOR);
    }
}
