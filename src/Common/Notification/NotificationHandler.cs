namespace Common.Notification {
    /// <summary>Receives the notifications posted on the systems it was added to.</summary>
    public interface NotificationHandler {
        string GetNotificationHandlerId();

        void HandleNotification(Notification notification);
    }
}
