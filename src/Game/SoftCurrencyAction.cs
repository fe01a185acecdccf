namespace Game {
    /// <summary>
    /// The kind of a soft currency change. Values compare by reference.
    /// </summary>
    public class SoftCurrencyAction {
        public static readonly SoftCurrencyAction DEPOSIT = new SoftCurrencyAction("DEPOSIT");
        public static readonly SoftCurrencyAction WITHDRAW = new SoftCurrencyAction("WITHDRAW");

        private readonly string description;

        private SoftCurrencyAction(string description) {
            this.description = description;
        }

        public string Description {
            get {
                return description;
            }
        }
    }
}
