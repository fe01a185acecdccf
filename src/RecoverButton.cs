/*
 * Makes a button that needs two taps to recover a building. Taps released inside the button's
 * bounds send a tapped event to a three-state machine. The first tap moves it from idle to
 * confirmation, which swaps the icon sprite and shows the removal indicator. The second tap moves
 * it to the action state, which posts notifications to recover the building and to close the
 * building options. A BuildingOptionsClosed notification brings the machine back to idle from
 * either of the other states, which restores the idle sprite and hides the indicator.
 */
using UnityEngine;
using Common.Fsm;
using Common.Notification;

public class RecoverButton : NotificationHandlerComponent
{
    #region Variables

    static readonly string STATE_IDLE = "Idle";

    static readonly string EVENT_TAPPED = "Tapped";
    static readonly string EVENT_BUILDING_OPTIONS_CLOSED = "BuildingOptionsClosed";

    #endregion

    #region Serialized variables

    [SerializeField]
    tk2dSprite iconSprite;
    [SerializeField]
    string idleSpriteId;
    [SerializeField]
    string confirmationSpriteId;

    [SerializeField]
    GameObject removalIndicator;

    #endregion

    #region Properties

    Fsm fsm;
    FsmState idle;

    #endregion

    void Awake()
    {
        // Add touch processor handlers.

        BoundedTouchProcessor touchProcessor = GetComponent<BoundedTouchProcessor>();
        
        // The button needs a BoundedTouchProcessor on the same object, because taps reach OnTap
        // only through that processor's release-inside action.
        Assertion.AssertNotNull(touchProcessor);
        
        touchProcessor.AddTouchReleasedInsideAction(OnTap);

        // Check serialized variables.

        Assertion.AssertNotNull(removalIndicator);

        PrepareFsm();
    }

    void PrepareFsm()
    {
        fsm = new Fsm("RecoverButton");

        idle = fsm.AddState(STATE_IDLE);

        FsmState confirmation = fsm.AddState("Confirmation");

        FsmState doAction = fsm.AddState("DoAction");

        // Add actions.

        idle.AddAction(new FsmDelegateAction(idle, delegate { iconSprite.SetSprite(idleSpriteId); removalIndicator.SetActive(false); }));

        confirmation.AddAction(new FsmDelegateAction(confirmation, delegate { iconSprite.SetSprite(confirmationSpriteId); removalIndicator.SetActive(true); }));

        doAction.AddAction(new FsmDelegateAction(doAction, delegate { Game.FrequentNotifications.Post("RecoverBuilding"); Game.FrequentNotifications.Post("CloseBuildingOptions"); }));

        // Add transitions.

        idle.AddTransition(EVENT_TAPPED, confirmation);

        // A tap in confirmation is the second tap, so it triggers the recover action.
        confirmation.AddTransition(EVENT_TAPPED, doAction);
        confirmation.AddTransition(EVENT_BUILDING_OPTIONS_CLOSED, idle);

        // The action state has no tapped transition, so further taps do nothing until the building
        // options close.
        doAction.AddTransition(EVENT_BUILDING_OPTIONS_CLOSED, idle);

        fsm.Start(STATE_IDLE);
    }

    public void OnTap()
    {
        fsm.SendEvent(EVENT_TAPPED);
    }

    #region NotificationHandlerComponent implementation

    override public string GetNotificationHandlerId()
    {
        return "RecoverButton";
    }

    override public void HandleNotification(Common.Notification.Notification notification)
    {
        switch (notification.GetId())
        {
            case "BuildingOptionsClosed":
                // Idle has no transition for this event, so the event is sent only when the
                // machine is in confirmation or the action state.
                if (fsm.GetCurrentState() != idle)
                    fsm.SendEvent(EVENT_BUILDING_OPTIONS_CLOSED);
                break;
        }
    }

    #endregion
}
