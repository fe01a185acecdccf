/*
 * Spends one unit from the ResourceBank on this object and posts a "FreezeCrawler" notification
 * for every crawler when a "FreezePowerUpRequested" notification arrives. Awake initialises the
 * bank and registers this handler, and OnDestroy unregisters it.
 */
using Common.Fsm;
using Common.Notification;
using Game;
using Game.Path;
using JalnoRix.Container;
using UnityEngine;

/// <summary>
/// Makes Unity add a ResourceBank to this object, so the GetComponent call in Awake finds one.
/// </summary>
[RequireComponent(typeof(ResourceBank))]
public class FreezePowerUpHandler : MonoBehaviour, NotificationHandler
{
    [SerializeField] private CrawlerManager crawlerManager;

    private ResourceBank bank;

    // Cache this instance for performance.
    private static CrawlerManager.CrawlerProcessor processor = (Crawler crawler) =>
    {
        NotificationInstance notification = FrequentNotifications.Start("FreezeCrawler");
        notification.AddParameter("CrawlerObject", crawler);

        FrequentNotifications.Post(notification);

        return false;
    };

    private void Awake()
    {
        bank = GetComponent<ResourceBank>();
        Assertion.AssertNotNull(bank);
        bank.Init();

        NotificationSystem.GetInstance().AddHandler(this);
    }

    private void OnDestroy()
    {
        NotificationSystem.GetInstance().RemoveHandler(this);
    }

    public string GetNotificationHandlerId()
    {
        return "FreezePowerUpHandler";
    }

    public void HandleNotification(Notification notification)
    {
        switch (notification.GetId())
        {
            case "FreezePowerUpRequested":
                ExecutePowerUp();
                break;
        }
    }

    private void ExecutePowerUp()
    {
        // Same cost as the damage power-up: one unit is asserted affordable and then withdrawn
        // before the crawlers are processed.
        Assertion.Assert(bank.CanAfford(1));
        bank.Withdraw(1);

        crawlerManager.ProcessCrawlers(processor);
    }
}
