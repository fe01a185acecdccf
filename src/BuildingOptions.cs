/*
 * Runs the options popup for buildings. It waits offscreen at CLOSED_POSITION and jumps to a
 * building's position when that building posts OpenBuildingOptions. Opening pushes a dedicated
 * input layer and announces BuildingOptionsOpened on both notification channels. Closing, on an
 * outside touch or on level and close notifications, posts BuildingOptionsClosed, moves the popup
 * offscreen and pops the layer. The activated flag gates opening and is switched by notifications;
 * LevelLoaded sets it back on.
 */
using Common.Notification;
using Game;
using Game.Input;
using UnityEngine;

public class BuildingOptions : BaseBehaviour, NotificationHandler
{
    public const string BUILDING_OPTIONS_CLOSED = "BuildingOptionsClosed";
    /// <summary>
    /// Far off the play area, so the popup is out of view without being disabled.
    /// </summary>
    private static readonly Vector3 CLOSED_POSITION = new Vector3(1000f, 1000f, 0f);
    private static readonly string BUILDING_OPTIONS_INPUT_LAYER = "BuildingOptionsInputLayer";

    private Building openerBuilding;
    private NotificationSystemComponent notifSystem;
    private bool activated = true;

    private void Awake()
    {
        SelfTransform.position = CLOSED_POSITION;
        notifSystem = GetComponent<NotificationSystemComponent>();
        Assertion.AssertNotNull(notifSystem);
        BoundedTapProcessor touchProcessor = GetRequiredComponent<BoundedTapProcessor>();
        touchProcessor.AddOnTouchOutsideRoutine(Close);
        NotificationSystem.GetInstance().AddHandler(this);
        // Listens on both the regular and the frequent notification channels; OnDestroy
        // unregisters both.
        FrequentNotifications.AddHandler(this);
    }

    void OnDestroy()
    {
        NotificationSystem.GetInstance().RemoveHandler(this);
        FrequentNotifications.RemoveHandler(this);
    }

    public string GetNotificationHandlerId()
    {
        return "BuildingOptions";
    }

    public void HandleNotification(Notification notification)
    {
        switch (notification.GetId())
        {
            case "OpenBuildingOptions":
                // While deactivated, open requests are dropped, not queued.
                if (activated)
                {
                    Open(notification);
                }
                break;
            case "DeactivateBuildingOptions":
                activated = false;
                break;
            case "ActivateBuildingOptions":
                activated = true;
                break;
            case "LevelLoaded":
                activated = true;
                break;
            case "CloseBuildingOptions":
            case "LevelCompleted":
            case "LevelFailed":
            case "LevelStarted":
                Close();
                break;
            default:
                break;
        }
    }

    private void Open(Notification notification)
    {
        // The building itself comes in as the notification parameter and stays available through
        // OpenerBuilding.
        openerBuilding = (Building)notification.GetParameter("Building");
        Assertion.AssertNotNull(openerBuilding);

        InputLayerSystem.GetInstance().Push(BUILDING_OPTIONS_INPUT_LAYER);

        notifSystem.Post("BuildingOptionsOpened");
        FrequentNotifications.Post("BuildingOptionsOpened");

        SelfTransform.position = openerBuilding.SelfTransform.position;
    }

    private void Close()
    {
        // The closed notification is posted even when the popup was not open.
        notifSystem.Post(BUILDING_OPTIONS_CLOSED);
        SelfTransform.position = CLOSED_POSITION;
        // The layer is popped only when it is on top, so Close called without a matching Open, or
        // after another layer was pushed, leaves the stack alone.
        if (!InputLayerSystem.GetInstance().TopLayer().Equals(BUILDING_OPTIONS_INPUT_LAYER))
        {
            return;
        }
        InputLayerSystem.GetInstance().Pop(BUILDING_OPTIONS_INPUT_LAYER);
    }

    public Building OpenerBuilding
    {
        get
        {
            return openerBuilding;
        }
    }
}
