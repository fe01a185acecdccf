using System;
using strange.extensions.mediation.impl;
namespace Game {

    /// <summary>
    /// Dispatches two sample log entries when registered.
    /// </summary>
    public class DatabaseTestMediator : Mediator {
        [Inject]
        public DatabaseTestView view { get; set; }

        [Inject]
        public AddSoftCurrencyLogSignal addSoftCurrencyLog { get; set; }

        public override void OnRegister() {
            TestAddSoftCurrencyLog();
        }

        private void TestAddSoftCurrencyLog() {
            SoftCurrencyLogData logData1 = new SoftCurrencyLogData();
            logData1.Action = SoftCurrencyAction.DEPOSIT;
            logData1.Value = 12345;
            logData1.Actor = "Test Actor";
            // In WebDatabaseContext this signal is bound to NullCommand, so these dispatches store
            // nothing there.
            addSoftCurrencyLog.Dispatch(logData1);
            UnityEngine.Debug.Log("addSoftCurrencyLog DEPOSIT");

            SoftCurrencyLogData logData2 = new SoftCurrencyLogData();
            logData2.Action = SoftCurrencyAction.WITHDRAW;
            logData2.Value = 54321;
            logData2.Actor = "Test Actor";
            addSoftCurrencyLog.Dispatch(logData2);
            UnityEngine.Debug.Log("addSoftCurrencyLog WITHDRAW");
        }

    }
}
