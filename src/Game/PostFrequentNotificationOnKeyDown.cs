/*
 * Key-press notifier that routes each posted notification through FrequentNotifications.Post
 * instead of the notification system directly.
 */
using Common.Notification;
using UnityEngine;

namespace Game
{
	[RequireComponent(typeof(TouchInputProcessor))]
	public class PostFrequentNotificationOnKeyDown : PostNotificationOnKeyDown
	{
		protected override void PostNotification(string notification)
		{
			FrequentNotifications.Post(notification);
		}
	}
}
