/*
 * A tap posts every notification id in the serialized list, in array order, through the global
 * notification system.
 */
using UnityEngine;

[RequireComponent(typeof(BoundedTapProcessor))]
public class BuildingOptionsButton : MonoBehaviour
{
    [SerializeField]
    private string[] notificationIdsToPost;

    private void Awake()
    {
        BoundedTapProcessor btapProcessor = GetComponent<BoundedTapProcessor>();
        btapProcessor.AddOnTapRoutine(delegate()
        {
            foreach (string notificationId in notificationIdsToPost)
            {
                Common.Notification.NotificationSystem.GetInstance().Post(notificationId);
            }
        });
    }
}
