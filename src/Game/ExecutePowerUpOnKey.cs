/*
 * Keyboard shortcut that posts the configured notification, carrying the power-up name as its
 * PowerUpName parameter, when the configured key is pressed. The key check runs as the input
 * delegate registered with the sibling TouchInputProcessor in Awake.
 */
using Common;
using Common.Notification;
using UnityEngine;

namespace Game
{
	[RequireComponent(typeof(TouchInputProcessor))]
	public class ExecutePowerUpOnKey : MonoBehaviour
	{
		[SerializeField]
		private string powerUpName;

		[SerializeField]
		private KeyCode key = KeyCode.Space;

		[SerializeField]
		private string notification = "ExecuteUnlimitedPowerUp";

		private void Awake()
		{
			Assertion.AssertNotEmpty(this.powerUpName);

			var touchInputProcessor = this.GetComponent<TouchInputProcessor>();
			touchInputProcessor.SetTouchInputDelegate(this.ProcessInput);
		}

		private void ProcessInput()
		{
			// GetKeyDown is true only on the frame the key goes down, so holding the key posts a
			// single notification.
			if (UnityEngine.Input.GetKeyDown(this.key))
			{
				var executeUnlimitedPowerUpNotification = NotificationSystem.GetInstance().Start(this.notification);
				executeUnlimitedPowerUpNotification.AddParameter("PowerUpName", this.powerUpName);
				NotificationSystem.GetInstance().Post(executeUnlimitedPowerUpNotification);
			}
		}
	}
}
