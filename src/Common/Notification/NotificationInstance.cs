namespace Common.Notification {
    /// <summary>A notification being built: borrow one, add its parameters, then post it.</summary>
    public class NotificationInstance : Notification {
        private NotificationInstance(string id) : base(id) {
        }

        public static NotificationInstance Borrow(string id) {
            return new NotificationInstance(id);
        }

        public void AddParameter(string key, object value) {
            parameters[key] = value;
        }
    }
}
