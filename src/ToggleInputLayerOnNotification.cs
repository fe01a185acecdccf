/*
 * Pushes or pops a named input layer when listed notifications arrive, via the InputLayerSystem
 * singleton. It registers as a notification handler for its whole lifetime.
 */
using System.Collections.Generic;
using Common.Notification;
using Game.Input;
using UnityEngine;

public class ToggleInputLayerOnNotification : MonoBehaviour, NotificationHandler {

	[SerializeField]
	private string inputLayerName;

	[SerializeField]
	private List<string> pushNotifications;

	[SerializeField]
	private List<string> popNotifications;

	private InputLayerSystem inputLayerSystem;

	/**
	 * Initialisation methods
	 */
	private void Awake() {
		inputLayerSystem = InputLayerSystem.GetInstance();

		// Register for notifications
		NotificationSystem.GetInstance().AddHandler (this);
	}

	private void OnDestroy() {
		NotificationSystem.GetInstance().RemoveHandler (this);
	}

	public string GetNotificationHandlerId() {
		// Built from the object name, so instances on differently named objects get distinct
		// handler ids.
		return gameObject.name + ".ToggleInputLayerOnNotification";
	}

	public void HandleNotification(Notification notification) {

		// Pushes again on every matching notification, even if the layer is already on the stack.
		if(pushNotifications.Contains(notification.GetId())){
			inputLayerSystem.Push(inputLayerName);
		}

		// A notification in both lists pushes and then pops at once, leaving the stack unchanged.
		if(popNotifications.Contains(notification.GetId()))
		{

			// The pop happens only when this layer is on top, which keeps Pop's top-of-stack
			// assertion from failing. Otherwise the notification is ignored.
			if (inputLayerSystem.TopLayer().Equals(inputLayerName)) {
				inputLayerSystem.Pop(inputLayerName);
			}

		}
	}
}
