/*
 * Spends one unit from the ResourceBank on this object and damages every crawler when a
 * "DamageAllPowerUpRequested" notification arrives. Awake prepares the bank and registers this
 * handler, and OnDestroy unregisters it. HandleNotification routes the request to ExecutePowerUp,
 * which withdraws from the bank and passes a shared static processor to the CrawlerManager.
 */
using Common.Fsm;
using Common.Notification;
using Game;
using Game.Path;
using UnityEngine;

public class DamageAllPowerUpHandler : MonoBehaviour, NotificationHandler
{
    private const int DAMAGE = 2000;

    [SerializeField] private CrawlerManager crawlerManager;
    private ResourceBank bank;

    // Cache this instance for performance.
    private static CrawlerManager.CrawlerProcessor processor = (Crawler crawler) =>
    {
        NotificationInstance notification = NotificationInstance.Borrow("DamageAllEffectCrawler");
        notification.AddParameter("Position", crawler.PhysicalCenter);
        FrequentNotifications.Post(notification);
        crawler.Life.TakeDamage(DAMAGE);

        return false;
    };

    private void Awake()
    {
        bank = GetComponent<ResourceBank>();
        Assertion.AssertNotNull(bank);
        // The bank is initialised here, before this handler can receive any request that withdraws
        // from it.
        bank.Init();

        NotificationSystem.GetInstance().AddHandler(this);
    }

    private void OnDestroy()
    {
        NotificationSystem.GetInstance().RemoveHandler(this);
    }

    public string GetNotificationHandlerId()
    {
        return "DamageAllPowerUpHandler";
    }

    public void HandleNotification(Notification notification)
    {
        switch (notification.GetId())
        {
            case "DamageAllPowerUpRequested":
                ExecutePowerUp();
                break;
        }
    }

    private void ExecutePowerUp()
    {
        // Each use costs exactly 1 unit; the check comes before the withdrawal.
        Assertion.Assert(bank.CanAfford(1), "Not enough power up resource.");
        bank.Withdraw(1);
        
        crawlerManager.ProcessCrawlers(processor);
    }
}
