/*
 * Drives a power-up button through a state machine fed by touches and game notifications. After
 * LevelLoaded the machine sits in Start until WavesStarted. It then runs Cooldown and passes
 * through SpellReady to Idle. A press released inside posts a target request and waits in
 * WaitForExecution until TargetSelected sends it back to Cooldown or CancelTargetSelection returns
 * it to Idle. The usable flag picks which notification handler runs. Disabling deactivates the
 * GameObject, which stops Update from ticking the machine. The handler stays registered until
 * OnDestroy, so a later enable or LevelLoaded can bring the button back.
 */
using Common.Fsm;
using Common.Fsm.Action;
using UnityEngine;
using Common.Notification;
using Game;
using Common.Query;
using Vector3 = UnityEngine.Vector3;

[RequireComponent(typeof(BoundedTouchProcessor))]
public class UnlimitedPowerUpButton : MonoBehaviour, NotificationHandler
{
	private const string STATE_START = "Start";
	private const string EVENT_WAVES_STARTED = "WavesStarted";
	private const string EVENT_LEVEL_ENDED = "LevelEnded";
	private const string EVENT_TOUCHED_INSIDE = "TouchedInside";
	private const string EVENT_TOUCH_MOVED_OUTSIDE = "TouchMovedOutside";
	private const string EVENT_TOUCH_RELEASED_INSIDE = "TouchReleasedInside";
	private const string EVENT_TOUCH_RELEASED_OUTSIDE = "TouchReleasedOutside";
	private const string EVENT_FINISHED = "Finished";
	private const string EVENT_EXECUTED = "Executed";
	private const string EVENT_CANCELLED = "Cancelled";

	private const string USABLE_BORDER = "GoldBorder";
	private const string UNUSABLE_BORDER = "GrayBorder";

	[SerializeField]
	private string powerUpName;

	[SerializeField]
	private tk2dSprite backgroundSprite;

	[SerializeField]
	private tk2dSprite borderSprite;

	[SerializeField]
	private Transform cooldownTransform;

	[SerializeField]
	private Color idleColor;

	[SerializeField]
	private Color pressedColor;

	[SerializeField]
	private Color disabledColor = Color.red;

	[SerializeField]
	private float cooldownTime;

	[SerializeField]
	private string notificationOnTap;

	[SerializeField]
	private string notificationOnTargetSelect;

	[SerializeField]
	private string iconId;

	[SerializeField]
	private string enableNotification;

	[SerializeField]
	private string disableNotification;

	[SerializeField]
	private string notificationOnFinishCooldown;

	[SerializeField]
	private Effect readyEffect;

	/// <summary>
	/// Routes HandleNotification: true uses the full handler, while false only listens for ways to
	/// re-enable the button.
	/// </summary>
	private bool usable = true;

	private Fsm fsm;
	private Transform cachedTransform;
	private Vector3 cooldownTransformScale = new Vector3(1f, 1f, 1f);
	private TimedWaitAction cooldownWait;
	private FsmState waitForExecution;
	private FsmState cooldown;

	private void Awake()
	{
		Assertion.AssertNotNull(borderSprite);
		Assertion.AssertNotEmpty(powerUpName);
		Assertion.AssertNotEmpty(notificationOnTargetSelect);
		Assertion.AssertNotEmpty(iconId);
		Assertion.AssertNotNull(readyEffect);

		cachedTransform = transform;

		PrepareFsm();
		// Touch callbacks are hooked after the machine exists, since they read its current state
		// and send it events.
		PrepareTouchActions();
		NotificationSystem.GetInstance().AddHandler(this);
	}

	private void OnDestroy()
	{
		NotificationSystem.GetInstance().RemoveHandler(this);
	}

	private void Update()
	{
		fsm.Update();
	}

	private void Disable()
	{
		gameObject.SetActive(false);
	}

	private void Enable()
	{
		gameObject.SetActive(true);
	}

	private void PrepareFsm()
	{
		fsm = new Fsm("PowerUpButton: " + gameObject.name);

		FsmState start = fsm.AddState(STATE_START);
		cooldown = fsm.AddState("Cooldown");
		FsmState spellReady = fsm.AddState("SpellReady");
		FsmState idle = fsm.AddState("Idle");
		FsmState pressed = fsm.AddState("Pressed");
		FsmState paused = fsm.AddState("Paused");
		FsmState postForExecution = fsm.AddState("PostForExecution");
		waitForExecution = fsm.AddState("WaitForExecution");

		// state: Start
		start.AddAction(new FsmDelegateAction(
			start, owner => {
				// Start shows a full cooldown overlay and the gray border, so the button looks
				// unusable before the waves begin.
				backgroundSprite.color = idleColor;

				cooldownTransform.localScale = VectorUtils.ONE;

				borderSprite.SetSprite(UNUSABLE_BORDER);
			}));

		// state: Cooldown
		PrepareCooldownActions(cooldown);

		// state: Spell ready
		spellReady.AddAction(new FsmDelegateAction(
			spellReady, owner => {
				FrequentNotifications.Post("SpellReady");
				readyEffect.Init(cachedTransform.position, null);

				// SpellReady does its work on entry and leaves at once, so it acts as a one-shot
				// step between Cooldown and Idle.
				owner.SendEvent(EVENT_FINISHED);
			}));

		// state: Idle
		idle.AddAction(new FsmDelegateAction(
			idle, owner => {
				backgroundSprite.color = idleColor;
				cooldownTransform.localScale = VectorUtils.ZERO;
				borderSprite.SetSprite(USABLE_BORDER);

				// Cleared after posting, so this notification fires only the first time Idle is
				// entered; fsm.Start does not restore it.
				if(!string.IsNullOrEmpty(notificationOnFinishCooldown)) {
					NotificationSystem.GetInstance().Post(notificationOnFinishCooldown);
					notificationOnFinishCooldown = null;
				}
			}));

		// state: Pressed
		pressed.AddAction(new FsmDelegateAction(
			pressed, owner => {
				backgroundSprite.color = pressedColor;
			}));

		// state: Post for execution
		postForExecution.AddAction(new FsmDelegateAction(
			postForExecution, owner => {
				if (!string.IsNullOrEmpty(notificationOnTap)) {
					NotificationSystem.GetInstance().Post(notificationOnTap);
				}

				NotificationInstance notif = NotificationInstance.Borrow("TargetedPowerUpRequested");
				notif.AddParameter("NotificationOnTargetSelect", notificationOnTargetSelect);
				notif.AddParameter("TargetRecipientIconId", iconId);
				NotificationSystem.GetInstance().Post(notif);

				owner.SendEvent(EVENT_FINISHED);
			}));

		// state: Wait For Execution
		waitForExecution.AddAction(new FsmDelegateAction(
			waitForExecution, owner => {
				backgroundSprite.color = idleColor;
			}));

		// transitions:
		start.AddTransition(EVENT_WAVES_STARTED, cooldown);

		// LevelCompleted and LevelFailed lead to Paused from Cooldown, Idle, Pressed or
		// WaitForExecution. Paused has no transitions out, so only fsm.Start, called on
		// LevelLoaded or on the enable notification, leaves it.
		cooldown.AddTransition(EVENT_LEVEL_ENDED, paused);
		cooldown.AddTransition(EVENT_FINISHED, spellReady);

		spellReady.AddTransition(EVENT_FINISHED, idle);

		idle.AddTransition(EVENT_TOUCHED_INSIDE, pressed);
		idle.AddTransition(EVENT_LEVEL_ENDED, paused);

		pressed.AddTransition(EVENT_TOUCH_MOVED_OUTSIDE, idle);
		pressed.AddTransition(EVENT_TOUCH_RELEASED_INSIDE, postForExecution);
		pressed.AddTransition(EVENT_TOUCH_RELEASED_OUTSIDE, idle);
		pressed.AddTransition(EVENT_LEVEL_ENDED, paused);

		postForExecution.AddTransition(EVENT_FINISHED, waitForExecution);

		waitForExecution.AddTransition(EVENT_EXECUTED, cooldown);
		waitForExecution.AddTransition(EVENT_LEVEL_ENDED, paused);
		waitForExecution.AddTransition(EVENT_CANCELLED, idle);
	}

	private void PrepareCooldownActions(FsmState cooldown)
	{
		cooldown.AddAction(new FsmDelegateAction(
			cooldown, owner => {
				cooldownTransform.localScale = VectorUtils.ONE;
				borderSprite.SetSprite(UNUSABLE_BORDER);
			}));

		cooldownWait = new TimedWaitAction(cooldown, "WorldTime", EVENT_FINISHED);
		// The cooldown length is read only once, here in Awake; later changes to cooldownTime do
		// not affect the wait.
		cooldownWait.Init(cooldownTime);
		cooldown.AddAction(cooldownWait);

		FsmDelegateAction update = new FsmDelegateAction(
			cooldown, null, owner => {
				// The overlay's height is 1 minus the wait's ratio: at a ratio of 0.4 it stands at
				// 0.6, and it reaches 0 as the ratio reaches 1.
				cooldownTransformScale.y = 1f - cooldownWait.GetRatio();
				cooldownTransform.localScale = cooldownTransformScale;
			}, null);
		cooldown.AddAction(update);
	}

	private void PrepareTouchActions()
	{
		BoundedTouchProcessor processor = GetComponent<BoundedTouchProcessor>();
		Assertion.AssertNotNull(processor);

		processor.AddTouchedInsideAction(() => {
			// A touch during Cooldown posts a still-on-cooldown notice with the power-up name
			// instead of pressing the button.
			if (fsm.GetCurrentState() == cooldown) {
				NotificationInstance notif = NotificationInstance.Borrow("UsedPowerUpButStillOnCooldown");
				notif.AddParameter("PowerUpName", powerUpName);
				NotificationSystem.GetInstance().Post(notif);
			} else {
				fsm.SendEvent(EVENT_TOUCHED_INSIDE);
			}
		});

		processor.AddTouchMovedOutsideAction(() => {
			fsm.SendEvent(EVENT_TOUCH_MOVED_OUTSIDE);
		});

		processor.AddTouchReleasedOutsideAction(() => {
			fsm.SendEvent(EVENT_TOUCH_RELEASED_OUTSIDE);
		});

		processor.AddTouchReleasedInsideAction(() => {
			fsm.SendEvent(EVENT_TOUCH_RELEASED_INSIDE);
		});
	}

	public string GetNotificationHandlerId()
	{
		// The name is included so that several buttons can register side by side with distinct
		// ids.
		return gameObject.name + ".UnlimitedPowerUpButton";
	}

	public void HandleNotification(Notification notification)
	{
		if (usable) {
			UsableNotificationHandling(notification);
		} else {
			NonUsableNotificationHandling(notification);
		}
	}

	// NotificationHandling for when this powerUp is not usable
	private void NonUsableNotificationHandling(Notification notification)
	{
		string id = notification.GetId();
		switch (id) {
			case "LevelLoaded": {
				usable = true;
				Enable();
				fsm.Start(STATE_START);
				break;
			}
		}

		// Checked after the switch, so the enable id re-enables the button and restarts it at
		// Start, just as LevelLoaded does.
		if (id.Equals(enableNotification)) {
			usable = true;
			Enable();
			fsm.Start(STATE_START);
		}
	}

	// NotificationHandling for when this powerUp is useble
	private void UsableNotificationHandling(Notification notification)
	{
		string id = notification.GetId();

		// Checked before the switch, so a disable id wins even if it matches a case below;
		// clearing the flag sends later notifications to NonUsableNotificationHandling.
		if (id.Equals(disableNotification)) {
			usable = false;
			Disable();
			return;
		}

		switch (id) {
			case "DisableUnlimitedPowerUps": {
				usable = false;
				Disable();

				break;
			}

			case "LevelLoaded": {
				// Restarting at Start resets the visuals and waits for WavesStarted again, so
				// every level begins with a full cooldown.
				fsm.Start(STATE_START);
				break;
			}

			case "WavesStarted": {
				fsm.SendEvent(EVENT_WAVES_STARTED);
				break;
			}

			case "LevelCompleted":
			case "LevelFailed": {
				fsm.SendEvent(EVENT_LEVEL_ENDED);
				break;
			}

			case "CancelTargetSelection": {
				// Every button receives this broadcast, so only the one waiting for a target
				// reacts to it.
				if (fsm.GetCurrentState() == waitForExecution) {
					fsm.SendEvent(EVENT_CANCELLED);
				}
				break;
			}

			case "ExecuteUnlimitedPowerUp": {
				// A key press (ExecutePowerUpOnKey) works as a press and release on the button it names.
				if (powerUpName.Equals(notification.GetParameter<string>("PowerUpName"))) {
					// From Idle the two events walk through Idle, Pressed and PostForExecution,
					// which then moves itself on to WaitForExecution.
					fsm.SendEvent(EVENT_TOUCHED_INSIDE);
					fsm.SendEvent(EVENT_TOUCH_RELEASED_INSIDE);
				}
				break;
			}

			case "TargetSelected": {
				// Only the button waiting for a target starts its cooldown on a selection.
				if (fsm.GetCurrentState() == waitForExecution) {
					fsm.SendEvent(EVENT_EXECUTED);
				}
				break;
			}
		}
	}
}
