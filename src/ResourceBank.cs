/*
 * Holds a resource count stored as an anti-cheat ObscuredInt. It posts ResourceCountChanged on its
 * own NotificationSystemComponent whenever Init, Withdraw or Deposit changes the count.
 */
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

[RequireComponent(typeof(NotificationSystemComponent))]
public class ResourceBank : MonoBehaviour {

	public const string NOTIF_RESOURCE_COUNT_CHANGED = "ResourceCountChanged";

	[SerializeField]
	private ObscuredInt resourceCount;

	private NotificationSystemComponent notificationSystem;

	void Awake() {
		this.notificationSystem = GetComponent<NotificationSystemComponent>();
		Assertion.AssertNotNull(this.notificationSystem);
	}

	public void Init(int resourceCount) {
		this.resourceCount = resourceCount;

		//This is dependent on the execution order
		if(this.notificationSystem == null) {
			this.notificationSystem = GetComponent<NotificationSystemComponent>();
		}
		notificationSystem.Post(NOTIF_RESOURCE_COUNT_CHANGED);
	}

	/// <summary>
	/// Re-posts the count set in the inspector, so listeners can refresh even though the value did
	/// not change.
	/// </summary>
	public void Init() {
		Init(this.resourceCount);
	}

	public int ResourceCount {
		get {
			return resourceCount;
		}
	}

	public bool CanAfford(int amount) {
		return (resourceCount >= amount);
	}

	/// <summary>
	/// Callers should check CanAfford first. For example, with 50 stored, Withdraw(30) leaves 20,
	/// while Withdraw(60) fails the assertion.
	/// </summary>
	public void Withdraw(int amount) {
		Assertion.Assert(CanAfford(amount), "Can't afford the specified amount: " + amount + " > " + resourceCount);
		this.resourceCount -= amount;
		notificationSystem.Post(NOTIF_RESOURCE_COUNT_CHANGED);
	}

	public void Deposit(int amount) {
		this.resourceCount += amount;
		notificationSystem.Post(NOTIF_RESOURCE_COUNT_CHANGED);
	}

	//Doesn't post a notification
	public void Clear() {
		this.resourceCount = 0;
	}

}
