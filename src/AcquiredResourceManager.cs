/*
 * Spawns a floating resource-amount view whenever a crawler dies or a building is recovered,
 * placed at the position carried by the notification. Awake registers with FrequentNotifications
 * and OnDestroy unregisters. HandleNotification routes by notification id to one of two
 * extractors. One reads the amount from the dying unit's level data, the other from the
 * notification itself, and both funnel into Deploy. WorldResource reacts to the same two ids to
 * credit the same amount.
 */
using UnityEngine;
using Common.Notification;
using Game;
public class AcquiredResourceManager : MonoBehaviour, NotificationHandler {

	private const string ACQUIRED_RESOURCE_VIEW = "AcquiredResourceView";

	[SerializeField]
	private PrefabManager prefabManager;

	void Awake() {
		Assertion.AssertNotNull(prefabManager);
		FrequentNotifications.AddHandler(this);
	}

	void OnDestroy() {
		FrequentNotifications.RemoveHandler(this);
	}

	public string GetNotificationHandlerId() {
		return "AcquiredResourceManager";
	}

	public void HandleNotification(Notification notification) {
		switch(notification.GetId()) {
			case "CrawlerDied":
				DeployFromCrawlerReward(notification);
				break;
			
			case "BuildingRecovered":
				DeployAcquiredResourceIndicator(notification);
				break;
		}
	}

	private void DeployFromCrawlerReward(Notification notification) {
		GameObject crawler = (GameObject)notification.GetParameter("CrawlerObject");
		Unit crawlerUnit = crawler.GetComponent<Unit>();
		int reward = crawlerUnit.LevelData.Reward;

		Vector3 position = notification.GetParameter<Vector3>("Position");
		Deploy(reward, position);
	}

	private void DeployAcquiredResourceIndicator(Notification notification) {
		int resourceValue = notification.GetParameter<int>("ResourceValue");
		Vector3 position = notification.GetParameter<Vector3>("Position");
		Deploy(resourceValue, position);
	}

	private void Deploy(int resourceValue, Vector3 position) {
		// The requested object must carry an AcquiredResourceView; its Init sets the value and
		// position and restarts the animation.
		GameObject acquiredResourceViewObject = prefabManager.Request(ACQUIRED_RESOURCE_VIEW);
		AcquiredResourceView acquiredResourceView = acquiredResourceViewObject.GetComponent<AcquiredResourceView>();
		acquiredResourceView.Init(resourceValue, position);
	}

}
