/*
 * Lets the player pick a world position after a targeted spell is requested. Open sets the icon,
 * shows the object, stores the notification to post, pushes two input layers and sets the world
 * time scale to 1; Close reverses those steps and hides the object. While it is open, a left press
 * followed by a release without moving more than 20 pixels posts the stored notification with the
 * pressed point in world space. It then closes and posts TargetSelected. Cancelling, level
 * completion and level failure also close it.
 */
using Common.Notification;
using Game.Input;
using UnityEngine;

[RequireComponent(typeof(TouchInputProcessor))]
public class TargetSelector : MonoBehaviour, NotificationHandler
{
    private const float TOUCH_MOVE_DISTANCE_TOLERANCE = 20f;
    /// <summary>
    /// The squared threshold is compared against sqrMagnitude. A drag of (15, 15) pixels gives 450
    /// and cancels the tap, while (10, 10) gives 200 and keeps it.
    /// </summary>
    private const float TOUCH_MOVE_DISTANCE_TOLERANCE_SQUARED = 400f;

    [SerializeField]
    private InputLayer inputLayer;

    [SerializeField]
    private InputLayer coverInputLayer;

    [SerializeField]
    private tk2dSprite targetRecipientIcon;

    [SerializeField]
    private TimeReferenceManager timeReferenceManager;

    /// <summary>
    /// The world time scale saved by Open and restored by Close.
    /// </summary>
    private float originalTimeScale;

    private TouchInputProcessor inputProcessor;
    private Camera referenceCamera;

    private string notificationOnTargetSelect;

    private InputLayerSystem inputLayerSystem;

    /// <summary>
    /// Set by a press and cleared by too long a drag or by Open. A release acts only while it is
    /// set.
    /// </summary>
    private bool touchStarted;
    private Vector3 touchStartPosition;

    private void Awake()
    {
        Assertion.AssertNotNull(inputLayer);
        Assertion.AssertNotNull(coverInputLayer);
        Assertion.AssertNotNull(targetRecipientIcon);
        Assertion.AssertNotNull(timeReferenceManager);

        inputProcessor = GetComponent<TouchInputProcessor>();
        Assertion.AssertNotNull(inputProcessor, "processor");

        inputProcessor.SetTouchInputDelegate(ProcessInputDelegate);

        inputLayerSystem = InputLayerSystem.GetInstance();

        NotificationSystem.GetInstance().AddHandler(this);

        // Starts hidden; the notification registration above still lets Open reach it.
        Hide();
    }

    private void OnDestroy()
    {        
        NotificationSystem.GetInstance().RemoveHandler(this);
    }

    private void ProcessInputDelegate()
    {
        // Without a camera no input is read, so a press made in such a frame is never recorded.
        if (inputProcessor.ReferenceCamera == null)
        {
            return;
        }

        if (UnityEngine.Input.GetMouseButtonDown(0))
        {
            touchStartPosition = UnityEngine.Input.mousePosition;
            touchStarted = true;
        }

        if (UnityEngine.Input.GetMouseButton(0))
        {
            if (!touchStarted)
            {
                return;
            }

            Vector3 diff = UnityEngine.Input.mousePosition - touchStartPosition;
            float sqrMagnitude = diff.sqrMagnitude;
            if (sqrMagnitude > TOUCH_MOVE_DISTANCE_TOLERANCE_SQUARED)
            {
                touchStarted = false;
            }
        }

        if (UnityEngine.Input.GetMouseButtonUp(0))
        {
            if (!touchStarted)
            {
                return;
            }

            Assertion.AssertNotEmpty(notificationOnTargetSelect, "notificationOnTargetSelect");

            NotificationInstance notification = NotificationInstance.Borrow(notificationOnTargetSelect);
            // The world point comes from where the press began, not from where it was released.
            Vector3 targetPosition = inputProcessor.ReferenceCamera.ScreenToWorldPoint(touchStartPosition);
            // z is set to 0 so the target lies on the world plane.
            targetPosition.z = 0;
            notification.AddParameter("Position", targetPosition);
            NotificationSystem.GetInstance().Post(notification);

            Close();
            NotificationSystem.GetInstance().Post("TargetSelected");
        }
    }

    public string GetNotificationHandlerId()
    {
        return "TargetSelector";
    }

    public void HandleNotification(Notification notification)
    {
        switch (notification.GetId())
        {
            case "TargetedPowerUpRequested":
                Open(notification);
                break;
            case "CancelTargetSelection":
                // The stored name is sent before Close clears it, so listeners can tell which
                // targeted spell was cancelled.
                NotificationSystem.GetInstance().Post("TargettingCancelled", delegate(NotificationInstance notif)
                {
                    notif.AddParameter("NotificationOnTargetSelect", notificationOnTargetSelect);
                });
                Close();
                break;
            case "LevelCompleted":
            case "LevelFailed":
                Close();
                break;
        }
    }

    private void Open(Notification notification)
    {
        string iconId = notification.GetParameter<string>("TargetRecipientIconId");
        targetRecipientIcon.SetSprite(iconId);

        Show();
        // A target waits for a new press, so the release that opened the picker selects nothing.
        touchStarted = false;

        notificationOnTargetSelect = notification.GetParameter<string>("NotificationOnTargetSelect");

        inputLayerSystem.Push(inputLayer.gameObject.name);
        // The cover layer goes on top. Close checks for it and pops the two layers in reverse
        // order.
        inputLayerSystem.Push(coverInputLayer.gameObject.name);

        originalTimeScale = timeReferenceManager.WorldTimeScale;
        timeReferenceManager.SetWorldTimeScale(1);

        NotificationSystem.GetInstance().Post("TargettingStarted", delegate(NotificationInstance notif)
        {
            notif.AddParameter("NotificationOnTargetSelect", notificationOnTargetSelect);
        });
    }

    private void Show()
    {
        gameObject.SetActiveRecursively(true);
    }

    private void Close()
    {
        // Close runs only while the cover layer is still on top, so a Close when the selector is
        // not open, such as on LevelFailed, leaves the time scale and layers unchanged.
        if (!inputLayerSystem.TopLayer().Equals(coverInputLayer.gameObject.name))
        {
            return;
        }

        notificationOnTargetSelect = null;

        timeReferenceManager.SetWorldTimeScale(originalTimeScale);

        inputLayerSystem.Pop(coverInputLayer.gameObject.name);
        inputLayerSystem.Pop(inputLayer.gameObject.name);

        Hide();
    }

    private void Hide()
    {
        gameObject.SetActiveRecursively(false);
    }
}
