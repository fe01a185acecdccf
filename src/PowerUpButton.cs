/*
 * Drives a spell button through a state machine. Start waits for waves; Cooldown shows a shrinking
 * overlay; CheckCount routes to Idle or Disabled depending on whether resourceBank can afford one
 * more use. Idle, Pressed and Execute handle a tap that posts the configured notification and
 * returns to Cooldown. Touch callbacks from BoundedTouchProcessor become FSM events, and Update
 * ticks the FSM every frame. Notifications restart the machine on level load, move it on wave
 * start and level end, and turn the whole object on or off through Enable and Disable. The usable
 * flag decides which of these notifications are acted on.
 */
using Common.Fsm;
using Common.Fsm.Action;
using Common.Notification;
using UnityEngine;
using Game;
using Game.Input;
using Game.UI.Menu;
using Common;

[RequireComponent(typeof(BoundedTouchProcessor))]
public class PowerUpButton : MonoBehaviour, NotificationHandler
{
    //Fsm
    private const string STATE_START = "Start";
    private const string STATE_CHECK_COUNT = "CheckCount";

    //Fsm Events
    private const string EVENT_WAVES_STARTED = "WavesStarted";
    private const string EVENT_LEVEL_ENDED = "LevelEnded";
    private const string EVENT_TOUCHED_INSIDE = "TouchedInside";
    private const string EVENT_TOUCH_MOVED_OUTSIDE = "TouchMovedOutside";
    private const string EVENT_TOUCH_RELEASED_INSIDE = "TouchReleasedInside";
    private const string EVENT_TOUCH_RELEASED_OUTSIDE = "TouchReleasedOutside";
    private const string EVENT_FINISHED = "Finished";
    private const string EVENT_HAS_MORE_POWER_UPS = "HasMorePowerUps";
    private const string EVENT_HAS_NO_MORE_POWER_UPS = "HasNoMorePowerUps";
    private const string EVENT_FIRST_TIME_ENABLED = "FirstTimeEnabled";

    /// <summary>
    /// Sprite names set on borderSprite: gold while a use is ready, gray otherwise.
    /// </summary>
    private const string USABLE_BORDER = "GoldBorder";
    private const string UNUSABLE_BORDER = "GrayBorder";

    [SerializeField]
    private string powerUpName;
    [SerializeField]
    private ResourceBank resourceBank;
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
    /// <summary>
    /// Posted by Execute on each completed tap. The next two fields are ids that incoming
    /// notifications are compared against to enable or disable the button.
    /// </summary>
    [SerializeField]
    private string notificationToPost;
    [SerializeField]
    private string firstEnabledNotification;
    [SerializeField]
    private string disableNotification;
    [SerializeField]
    private string cooldownGameVariableKey;
    [SerializeField]
    private Effect readyEffect;

    /// <summary>
    /// Starts false, so until LevelLoaded or firstEnabledNotification arrives only
    /// NonUsableNotificationHandling runs.
    /// </summary>
    private bool usable;
    /// <summary>
    /// Only y is rewritten during cooldown; x and z stay at 1.
    /// </summary>
    private Vector3 cooldownTransformScale = new Vector3(1f, 1f, 1f);
    private Fsm fsm;
    private Transform cachedTransform;

    private TimedWaitAction cooldownWait;
    /// <summary>
    /// Kept as a field so the touch callback can tell whether the FSM is cooling down.
    /// </summary>
    private FsmState cooldown;

    private void Awake()
    {
        Assertion.AssertNotNull(borderSprite);
        Assertion.AssertNotEmpty(powerUpName);
        Assertion.AssertNotNull(resourceBank);
        Assertion.AssertNotEmpty(cooldownGameVariableKey);
        Assertion.AssertNotNull(readyEffect);

        cachedTransform = transform;

        // The FSM is built before the touch actions, because those callbacks read fsm and
        // cooldown.
        PrepareFsm();
        PrepareTouchActions();

        NotificationSystem.GetInstance().AddHandler(this);
    }

    /// <summary>
    /// The handler stays registered through Disable, since deactivating the object does not run
    /// OnDestroy. That is what lets a later LevelLoaded or firstEnabledNotification reactivate the
    /// button.
    /// </summary>
    private void OnDestroy()
    {
        NotificationSystem.GetInstance().RemoveHandler(this);
    }

    private void Update()
    {
        fsm.Update();
    }

    private void PrepareFsm()
    {
        fsm = new Fsm("PowerUpButton: " + gameObject.name);

        FsmState start = fsm.AddState(STATE_START);
        FsmState disabled = fsm.AddState("Disabled");
        cooldown = fsm.AddState("Cooldown");
        FsmState checkCount = fsm.AddState(STATE_CHECK_COUNT);
        FsmState idle = fsm.AddState("Idle");
        FsmState pressed = fsm.AddState("Pressed");
        FsmState execute = fsm.AddState("Execute");
        // Paused has no actions and no outgoing transitions, so after a level ends the machine
        // stays there until fsm.Start is called again by a notification.
        FsmState paused = fsm.AddState("Paused");

        start.AddAction(new FsmDelegateAction(start, delegate(FsmState owner)
        {
            // Before waves begin, the button only previews availability through its color; the
            // border stays gray and the cooldown overlay covers it fully.
            if (resourceBank.CanAfford(1))
            {
                backgroundSprite.color = idleColor;
            }
            else
            {
                backgroundSprite.color = disabledColor;
            }
            cooldownTransform.localScale = VectorUtils.ONE;
            borderSprite.SetSprite(UNUSABLE_BORDER);
        }));

        idle.AddAction(new FsmDelegateAction(idle, delegate(FsmState owner)
        {
            backgroundSprite.color = idleColor;
            // A zero scale hides the cooldown overlay entirely.
            cooldownTransform.localScale = VectorUtils.ZERO;
            borderSprite.SetSprite(USABLE_BORDER);

            FrequentNotifications.Post("SpellReady");
            readyEffect.Init(cachedTransform.position, null);
        }));

        pressed.AddAction(new FsmDelegateAction(pressed, delegate(FsmState owner)
        {
            backgroundSprite.color = pressedColor;
        }));

        execute.AddAction(new FsmDelegateAction(execute, delegate(FsmState owner)
        {
            backgroundSprite.color = idleColor;

            //Notification button clicked to update UI
            NotificationSystem.GetInstance().Post("ButtonClicked");
            NotificationSystem.GetInstance().Post(notificationToPost);

            // This check comes after the posts, so the button can turn disabled as soon as the
            // last use is spent, ahead of the CheckCount test that runs when the cooldown ends.
            if (!resourceBank.CanAfford(1))//No more power ups
            {
                backgroundSprite.color = disabledColor;
                borderSprite.SetSprite(UNUSABLE_BORDER);
            }

            // Execute leaves itself by sending Finished, which leads to Cooldown.
            owner.SendEvent(EVENT_FINISHED);
        }));

        cooldown.AddAction(new FsmDelegateAction(cooldown, delegate(FsmState owner)
        {
            cooldownTransform.localScale = VectorUtils.ONE;

            borderSprite.SetSprite(UNUSABLE_BORDER);
        }));

        cooldownWait = new TimedWaitAction(cooldown, "WorldTime", EVENT_FINISHED);
        // The serialized cooldownTime is overwritten by the game variable named by
        // cooldownGameVariableKey.
        cooldownTime = GameVariablesComponent.GetInstance().GetAsFloat(cooldownGameVariableKey);
        cooldownWait.Init(cooldownTime);
        cooldown.AddAction(cooldownWait);

        FsmDelegateAction update = new FsmDelegateAction(cooldown, null, delegate(FsmState owner)
        {
            // Overlay height follows the remaining wait: a ratio of 0.25 gives a y scale of 0.75.
            cooldownTransformScale.y = 1f - cooldownWait.GetRatio();
            cooldownTransform.localScale = cooldownTransformScale;
        }, null);
        cooldown.AddAction(update);

        checkCount.AddAction(new FsmDelegateAction(checkCount, delegate(FsmState owner)
        {
            if (resourceBank.CanAfford(1)) //Still has powerups
            {
                owner.SendEvent(EVENT_HAS_MORE_POWER_UPS);
            }
            else //No more powerups
            {
                owner.SendEvent(EVENT_HAS_NO_MORE_POWER_UPS);
            }
        }));

        disabled.AddAction(new FsmDelegateAction(disabled, delegate(FsmState owner)
        {
            backgroundSprite.color = disabledColor;
            borderSprite.SetSprite(UNUSABLE_BORDER);
        }));

        // Only Start reacts to WavesStarted, so the first use after a level load waits one full
        // cooldown. firstEnabledNotification instead starts the machine at CheckCount and skips
        // that wait.
        start.AddTransition(EVENT_WAVES_STARTED, cooldown);

        cooldown.AddTransition(EVENT_FINISHED, checkCount);
        cooldown.AddTransition(EVENT_LEVEL_ENDED, paused);

        checkCount.AddTransition(EVENT_HAS_MORE_POWER_UPS, idle);
        checkCount.AddTransition(EVENT_HAS_NO_MORE_POWER_UPS, disabled);

        idle.AddTransition(EVENT_TOUCHED_INSIDE, pressed);
        idle.AddTransition(EVENT_LEVEL_ENDED, paused);

        pressed.AddTransition(EVENT_TOUCH_MOVED_OUTSIDE, idle);
        pressed.AddTransition(EVENT_TOUCH_RELEASED_OUTSIDE, idle);
        pressed.AddTransition(EVENT_TOUCH_RELEASED_INSIDE, execute);
        pressed.AddTransition(EVENT_LEVEL_ENDED, paused);

        execute.AddTransition(EVENT_FINISHED, cooldown);

        // fsm.Start is called again on LevelLoaded and on firstEnabledNotification to reset the
        // machine.
        fsm.Start(STATE_START);
    }

    private void PrepareTouchActions()
    {
        BoundedTouchProcessor touchProcessor = GetComponent<BoundedTouchProcessor>();
        Assertion.AssertNotNull(touchProcessor);

        touchProcessor.AddTouchedInsideAction(delegate()
        {
            // A tap during cooldown is reported instead of forwarded. In every other state the
            // event is sent, but only Idle has a transition for it.
            if (fsm.GetCurrentState() == cooldown)//Trying to use power up while on cooldown
            {
                NotificationInstance notification = NotificationInstance.Borrow("UsedPowerUpButStillOnCooldown");
                notification.AddParameter("PowerUpName", powerUpName);

                NotificationSystem.GetInstance().Post(notification);
            }
            else
            {
                fsm.SendEvent(EVENT_TOUCHED_INSIDE);
            }
        });
        touchProcessor.AddTouchMovedOutsideAction(delegate()
        {
            fsm.SendEvent(EVENT_TOUCH_MOVED_OUTSIDE);
        });
        touchProcessor.AddTouchReleasedOutsideAction(delegate()
        {
            fsm.SendEvent(EVENT_TOUCH_RELEASED_OUTSIDE);
        });
        touchProcessor.AddTouchReleasedInsideAction(delegate()
        {
            fsm.SendEvent(EVENT_TOUCH_RELEASED_INSIDE);
        });
    }

    public string GetNotificationHandlerId()
    {
        // Includes the object name so that several buttons register under distinct ids.
        return "PowerUpButton: " + gameObject.name;
    }

    public void HandleNotification(Notification notification)
    {
        if (usable)
        {
            UsableNotificationHandling(notification);
        }
        else
        {
            NonUsableNotificationHandling(notification);
        }
    }

    private void UsableNotificationHandling(Notification notification)
    {
        switch (notification.GetId())
        {
            case "LevelLoaded":
                fsm.Start(STATE_START);
                break;
            case EVENT_WAVES_STARTED:
                fsm.SendEvent(EVENT_WAVES_STARTED);
                break;
            case "LevelCompleted":
            case "LevelFailed":
                fsm.SendEvent(EVENT_LEVEL_ENDED);
                break;
        }
        // disableNotification is checked after the switch, so a single id can both move the FSM
        // and disable the button.
        if (notification.GetId().Equals(disableNotification))
        {
            Disable();
        }
    }

    private void NonUsableNotificationHandling(Notification notification)
    {
        switch (notification.GetId())
        {
            case "LevelLoaded":
                Enable();
                fsm.Start(STATE_START);
                break;
        }
        // Starting at CheckCount skips Start and its cooldown, so the button shows as ready at
        // once if a use is affordable.
        if (notification.GetId().Equals(firstEnabledNotification))
        {
            Enable();
            fsm.Start(STATE_CHECK_COUNT);
        }
    }

    private void Disable()
    {
        usable = false;
        gameObject.SetActive(false);
    }

    private void Enable()
    {
        usable = true;
        gameObject.SetActive(true);
    }
}
