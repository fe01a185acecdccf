/*
 * Owns the level's spendable resource. On LevelLoaded it seeds the sibling ResourceBank with the
 * level's initial amount. On CrawlerDied, BuildingRecovered or AddWorldResource it deposits the
 * reward or carried value, then posts WorldResourceChanged globally in addition to the bank's own
 * ResourceCountChanged. It also answers the GetRemainingWorldResource query; Awake registers both
 * the query and the handler, and OnDestroy removes them.
 */
using UnityEngine;

using Common.Utils;
using Common.Query;
using Common.Notification;
using Game;

[RequireComponent(typeof(ResourceBank))]
public class WorldResource : MonoBehaviour, NotificationHandler {

	private const string LEVEL_PROCESSOR_NAME = "LevelProcessor";

	private ResourceBank bank;
	
	void Awake() {
		RegisterQueryResolvers();
		FrequentNotifications.AddHandler(this);
	}

	void OnDestroy() {
		FrequentNotifications.RemoveHandler(this);
		QuerySystem.RemoveResolver("GetRemainingWorldResource");
	}

	private void RegisterQueryResolvers() {
		QuerySystem.RegisterResolver("GetRemainingWorldResource", delegate(IQueryRequest request, IMutableQueryResult result) {
			result.Set(Bank.ResourceCount);
		});
	}

	public string GetNotificationHandlerId() {
		return "WorldResource";
	}

	public void HandleNotification(Notification notification) {
		switch(notification.GetId()) {
			case "LevelLoaded":
				InitResourceBank();
				break;
			
			case "CrawlerDied":
				DepositReward(notification);
				break;

			case "BuildingRecovered":
			case "AddWorldResource":
				DepositResourceValue(notification);
				break;
		}
	}

	private void InitResourceBank() {
		LevelData levelData = Utils.GetComponent<LevelData>(LEVEL_PROCESSOR_NAME);
		Bank.Init(levelData.InitialResource);
	}

	private void DepositReward(Notification notification) {
		GameObject crawler = (GameObject)notification.GetParameter("CrawlerObject");
		Unit crawlerUnit = crawler.GetComponent<Unit>();
		// This is the same reward that AcquiredResourceManager displays for this crawler.
		int reward = crawlerUnit.LevelData.Reward;
		Deposit(reward);
	}

	private void DepositResourceValue(Notification notification) {
		int resourceValue = notification.GetParameter<int>("ResourceValue");
		Deposit(resourceValue);
	}

	/// <summary>
	/// Every deposit path goes through here so that the global WorldResourceChanged post is never
	/// skipped.
	/// </summary>
	private void Deposit(int resourceValue) {
		Bank.Deposit(resourceValue);
		FrequentNotifications.Post("WorldResourceChanged");
	}

	/// <summary>
	/// Looked up on first use and cached, since Awake never fetches the bank.
	/// </summary>
	private ResourceBank Bank {
		get {
			if(this.bank == null) {
				this.bank = GetComponent<ResourceBank>();
			}
			return bank;
		}
	}

}
