using Common;
using Common.Notification;
using System;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// Posts notificationToPost (unless empty), then every entry of notifications, in that order, on
	/// each press of the key.
	/// </summary>
	[RequireComponent(typeof(TouchInputProcessor))]
	public class PostNotificationOnKeyDown : MonoBehaviour
	{
		[SerializeField]
		private string notificationToPost;

		[SerializeField]
		private string[] notifications;

		[SerializeField]
		private KeyCode key = KeyCode.Space;

		protected string NotificationToPost
		{
			get
			{
				return this.notificationToPost;
			}
		}

		private void Awake()
		{
			var defaultInvalid = String.IsNullOrEmpty(this.notificationToPost);
			var additionalValid = this.notifications != null && this.notifications.Length > 0;
			// At least one source must be set: a non-empty default or a non-empty extra list.
			Assertion.Assert(!defaultInvalid || additionalValid);

			var touchInputProcessor = this.GetComponent<TouchInputProcessor>();
			touchInputProcessor.SetTouchInputDelegate(this.ProcessInput);
		}

		private void ProcessInput()
		{
			if (UnityEngine.Input.GetKeyDown(this.key))
			{
				this.PostNotification();
			}
		}

		private void PostNotification()
		{
			// An empty default is skipped; the extra list then satisfied the Awake check.
			if (!String.IsNullOrEmpty(this.notificationToPost))
			{
				this.PostNotification(this.notificationToPost);
			}
			if (this.notifications != null)
			{
				for (var i = 0; i < this.notifications.Length; i++)
				{
					this.PostNotification(this.notifications[i]);
				}
			}
		}

		protected virtual void PostNotification(string notification)
		{
			NotificationSystem.GetInstance().Post(notification);
		}
	}
}
