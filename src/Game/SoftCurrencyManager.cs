/*
 * A view that keeps the soft currency balance and changes it on DepositSoftCurrency and
 * WithdrawSoftCurrency notifications, reading the amount from ResourceValue. It answers two
 * queries, the current count and whether a SoftCurrencyPrice is affordable, and after each change
 * dispatches a log entry, then the new balance on its save signal, then posts SoftCurrencyChanged.
 * The mediator below loads the starting balance and connects the save and log signals to the
 * database signals.
 */
using Common.Notification;
using Common.Query;
using CodeStage.AntiCheat.ObscuredTypes;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;

namespace Game {
    /// <summary>
    /// Holds the player's soft currency balance: deposits and withdrawals change it, queries read
    /// it, and each change posts SoftCurrencyChanged with the new total.
    /// </summary>
    public class SoftCurrencyManager : View, NotificationHandler {
        /// <summary>
        /// Held as ObscuredInt; the int casts below read it as a plain int for queries and
        /// notifications.
        /// </summary>
        private ObscuredInt balance;

        private Signal<int> saveSignal = new Signal<int>();
        private Signal<SoftCurrencyLogData> logSignal = new Signal<SoftCurrencyLogData>();

        private void Awake() {
            NotificationSystem.GetInstance().AddHandler(this);
            // A second manager's Awake replaces these resolvers, and either manager's OnDestroy
            // removes them by id.
            QuerySystem.RegisterResolver("GetSoftCurrencyCount", delegate(IQueryRequest request, IMutableQueryResult result) {
                result.Set((int)balance);
            });
            QuerySystem.RegisterResolver("CanAffordWithSoftCurrency", delegate(IQueryRequest request, IMutableQueryResult result) {
                result.Set(CanAfford(request.GetParameter<int>("SoftCurrencyPrice")));
            });
        }

        private void OnDestroy() {
            NotificationSystem.GetInstance().RemoveHandler(this);
            QuerySystem.RemoveResolver("GetSoftCurrencyCount");
            QuerySystem.RemoveResolver("CanAffordWithSoftCurrency");
        }

        /// <summary>
        /// Sets the loaded balance; it is not saved or logged again.
        /// </summary>
        public void Init(int value) {
            balance = value;
            // Posts SoftCurrencyChanged so listeners receive the loaded value.
            PostChanged();
        }

        public bool CanAfford(int amount) {
            // Inclusive: a balance of 50 can afford 50.
            return balance >= amount;
        }

        public string GetNotificationHandlerId() {
            return "SoftCurrencyManager";
        }

        public void HandleNotification(Notification notification) {
            // Other notification ids are ignored.
            switch (notification.GetId()) {
                case "DepositSoftCurrency":
                    Change(SoftCurrencyAction.DEPOSIT, notification);
                    break;
                case "WithdrawSoftCurrency":
                    Change(SoftCurrencyAction.WITHDRAW, notification);
                    break;
            }
        }

        private void Change(SoftCurrencyAction action, Notification notification) {
            int amount = notification.GetParameter<int>("ResourceValue");
            if (action == SoftCurrencyAction.WITHDRAW) {
                // Purchases check CanAffordWithSoftCurrency first, so an uncovered withdrawal is a
                // fault; the balance is left as it is.
                Assertion.Assert(CanAfford(amount), "Can't afford the specified amount: " + amount + " > " + balance);
                balance = balance - amount;
            } else {
                // Depositing 30 onto 100 gives 130; the log records 30, the save signal gets 130,
                // and SoftCurrencyChanged carries 130.
                balance = balance + amount;
            }

            SoftCurrencyLogData log = new SoftCurrencyLogData();
            log.Action = action;
            log.Value = amount;
            // The actor text is read from ActorDescription for every change, deposits included.
            log.Actor = notification.GetParameter<string>("ActorDescription");
            logSignal.Dispatch(log);
            saveSignal.Dispatch(balance);
            PostChanged();
        }

        private void PostChanged() {
            NotificationInstance changed = NotificationSystem.GetInstance().Start("SoftCurrencyChanged");
            // Cast to int so the parameter is a plain int, which ParameterConversion returns as is
            // to GetParameter<int>.
            changed.AddParameter("ResourceValue", (int)balance);
            NotificationSystem.GetInstance().Post(changed);
        }

        public Signal<int> SaveSignal { get { return saveSignal; } }

        public Signal<SoftCurrencyLogData> LogSignal { get { return logSignal; } }
    }

    /// <summary>
    /// Loads the balance into the manager when it registers and passes its saves and log entries
    /// on to the database signals.
    /// </summary>
    public class SoftCurrencyManagerMediator : Mediator {
        [Inject] public SoftCurrencyManager view { get; set; }
        [Inject] public LoadSoftCurrencySignal loadSoftCurrency { get; set; }
        [Inject] public SaveSoftCurrencySignal saveSoftCurrency { get; set; }
        [Inject] public AddSoftCurrencyLogSignal addSoftCurrencyLog { get; set; }

        /// <summary>
        /// Written by the load signal's listeners and read once in OnRegister.
        /// </summary>
        private ResultWrapper<int> result = new ResultWrapper<int>();

        public override void OnRegister() {
            // Value is read right after Dispatch returns, so the load has to fill the wrapper
            // during the dispatch.
            loadSoftCurrency.Dispatch(result);
            view.Init(result.Value);
            // Listeners are added only after Init, so the later changes reach the database
            // signals; the method groups pass each value straight through.
            view.SaveSignal.AddListener(saveSoftCurrency.Dispatch);
            view.LogSignal.AddListener(addSoftCurrencyLog.Dispatch);
        }
    }
}
