/*
 * Applies area damage around impact positions, falling off linearly with tile distance. Frost,
 * fire and chaos mage notifications damage crawlers, while Flying4 impacts and Destroyer attacks
 * damage defenders. Each path reads Position and Damage, gathers units in range from the matching
 * manager into a reusable collection, damages each one, then clears the collection. The tile map
 * dimension used for every range query and tile conversion is read only when LevelLoaded arrives,
 * so splashes need that notification first.
 */
using UnityEngine;
using Common.Notification;
using Game.Tile;
using Common.Math;
using Common.Utils;
using Game;
using Game.CrawlerNamespace.Processors;

public class SplashDamageHandler : MonoBehaviour, NotificationHandler {
  private const int FROST_SPLASH_TILE_DISTANCE = 2;
  private const int CHAOS_SPLASH_TILE_DISTANCE = 2;
  private const int SPLASH_MAX_TILE_DISTANCE = 2;

  [SerializeField]
  private CrawlerManager crawlerManager;

  [SerializeField]
  private DefenderManager defenderManager;

  private AccumulateCrawlerProcessor accumulator = new AccumulateCrawlerProcessor();
  /// <summary>
  /// Static and shared by every instance; it is cleared before and after each use so no defenders
  /// carry over between splashes.
  /// </summary>
  private static readonly SimpleList<Defender> defenderList = new SimpleList<Defender>();
  private static readonly Common.Processor<Defender> addToListProcessor = new AddToListProcessor(defenderList);

  private TileMapDimension dimension;

  private void Awake() {
    Assertion.AssertNotNull(crawlerManager);
    Assertion.AssertNotNull(defenderManager);
    FrequentNotifications.AddHandler(this);
  }

  private void OnDestroy() {
    FrequentNotifications.RemoveHandler(this);
  }

  public string GetNotificationHandlerId() {
    return "SplashDamageHandler";
  }

  public void HandleNotification(Notification notification) {
    switch (notification.GetId()) {
    case "FrostProjectileImpact":
    case "FrostProjectileCriticalImpact":
      DealSplashDamage(notification, FROST_SPLASH_TILE_DISTANCE);
      break;
    case "FireProjectileImpact":
    case "FireProjectileCriticalImpact":
      DealSplashDamage(notification, FROST_SPLASH_TILE_DISTANCE);
      break;
    case "DefenderChaosMageAttacked":
    case "DefenderChaosMageCritical":
      DealSplashDamage(notification, CHAOS_SPLASH_TILE_DISTANCE);
      break;
    case "Flying4ProjectileImpact":
      DealSplashDamageToDefenders(notification, SPLASH_MAX_TILE_DISTANCE);
      break;
    case "DestroyerAttacked":
    case "DestroyerAttackedRanged":
      DealSplashDamageToDefenders(notification, SPLASH_MAX_TILE_DISTANCE);
      break;
    case "LevelLoaded":
      ResolveTileMapDimension();
      break;
    }
  }

  private void ResolveTileMapDimension() {
    TileMapParser tileMapParser = Utils.GetComponent<TileMapParser>("TileMapParser");
    dimension = tileMapParser.TileMapDimension;
  }

  private void DealSplashDamageToDefenders(Notification notification, int defaultTileDistance) {
    Vector3 position = notification.GetParameter<Vector3>("Position");
    int damage = notification.GetParameter<int>("Damage");

    defenderList.Clear();
    defenderManager.ProcessDefendersInRange(dimension, position, defaultTileDistance, addToListProcessor);
    DealSplashDamageToDefenderList(position, damage, defaultTileDistance);
    defenderList.Clear();
  }

  private void DealSplashDamage(Notification notification, int defaultTileDistance) {
    int damage = notification.GetParameter<int>("Damage");
    int splashTileDistance = defaultTileDistance;
    // An optional SplashTileDistance parameter overrides the per-type default.
    if (notification.HasParameter("SplashTileDistance")) {
      splashTileDistance = notification.GetParameter<int>("SplashTileDistance");
    }
    Vector3 position = notification.GetParameter<Vector3>("Position");
    DealSplashDamage(position, damage, splashTileDistance);
  }

  /// <summary>
  /// Public entry point for splashing crawlers from a position without going through a
  /// notification.
  /// </summary>
  public void DealSplashDamage(Vector3 sourcePosition, int damage, int splashTileDistance) {
    accumulator.Clear();
    crawlerManager.ProcessCrawlersInRange(dimension, sourcePosition, splashTileDistance, accumulator);
    DealSplashDamageToCrawlerList(sourcePosition, damage, splashTileDistance);
    accumulator.Clear();
  }

  private void DealSplashDamageToCrawlerList(Vector3 targetPosition, int damage, int splashTileDistance) {
    // With range 2 the ratio is 1/3: a unit on the impact tile takes full damage, one tile away
    // 2/3 and two tiles away 1/3, so 10 damage becomes 10, 7 and 4 after rounding up.
    float tileDistanceRatio = 1f / (splashTileDistance + 1);
    IntVector2 targetTile = dimension.ResolveWorldToTile(targetPosition);
    for (int i = 0; i < accumulator.Count; i++) {
      Crawler currentCrawler = accumulator.GetAt(i);
      Vector3 center = currentCrawler.CachedUnit.ViewCenterTransform.position;
      IntVector2 crawlerTile = dimension.ResolveWorldToTile(center);
      int currentTileDistance = Game.Tile.TileUtils.Distance(targetTile, crawlerTile);
      int rawDistance = splashTileDistance + 1 - currentTileDistance;
      // Units returned by the range query but beyond splashTileDistance are skipped: at distance 3
      // with range 2, rawDistance is 0.
      if (rawDistance <= 0) {
        continue;
      }
      float splashPercentage = rawDistance * tileDistanceRatio;
      // Rounding up means every unit within range takes at least 1 damage whenever damage is
      // positive.
      int finalDamage = Mathf.CeilToInt(damage * splashPercentage);
      currentCrawler.TakeDamage(finalDamage);
    }
  }

  private void DealSplashDamageToDefenderList(Vector3 targetPosition, int damage, int splashTileDistance) {
    // Same falloff as for crawlers, applied to the shared defender list.
    float tileDistanceRatio = 1f / (splashTileDistance + 1);
    IntVector2 targetTile = dimension.ResolveWorldToTile(targetPosition);
    for (int i = 0; i < defenderList.Count; i++) {
      Defender currentDefender = defenderList[i];
      Vector3 center = currentDefender.CachedUnit.ViewCenterTransform.position;
      IntVector2 defenderTile = dimension.ResolveWorldToTile(center);
      int currentTileDistance = Game.Tile.TileUtils.Distance(targetTile, defenderTile);
      int rawDistance = splashTileDistance + 1 - currentTileDistance;
      if (rawDistance <= 0) {
        continue;
      }
      float splashPercentage = rawDistance * tileDistanceRatio;
      int finalDamage = Mathf.CeilToInt(damage * splashPercentage);
      currentDefender.TakeDamage(finalDamage);
    }
  }
}
