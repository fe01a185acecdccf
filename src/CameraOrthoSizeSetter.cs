/*
 * Keeps the attached camera's orthographic size matched to the screen's shape. It sets the size
 * once in Awake and again whenever a "ResolutionChanged" notification arrives through the global
 * notification system, which it joins in Awake and leaves in OnDestroy.
 */
using Common.Notification;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraOrthoSizeSetter : MonoBehaviour, NotificationHandler {
  [SerializeField] private float idealAspectRatio = 0.75f;

  private Camera camera;

  private void Awake() {
    camera = GetComponent<Camera>();
    NotificationSystem.GetInstance().AddHandler(this);
    CorrectOrthoSize();
  }

  private void OnDestroy() {
    NotificationSystem.GetInstance().RemoveHandler(this);
  }

  private void CorrectOrthoSize() {
    float realAspectRatio = (float)Screen.height / (float)Screen.width;
    // Size is the real height/width ratio over the ideal one: a 1080x1440 screen gives 1.333 /
    // 0.75, a size of about 1.78.
    camera.orthographicSize = realAspectRatio / idealAspectRatio;
  }

  public string GetNotificationHandlerId() {
    return "CameraOrthoSizeSetter";
  }

  public void HandleNotification(Notification notification) {
    switch (notification.GetId()) {
      case "ResolutionChanged": {
        CorrectOrthoSize();
        break;
      }
    }
  }
}
