/*
 * When registered, the mediator dispatches two sample soft-currency log entries through
 * AddSoftCurrencyLogSignal: a 12345 deposit, then a 54321 withdrawal. Both are attributed to "Test
 * Actor", and a console line is logged after each dispatch.
 */
using System;
using strange.extensions.mediation.impl;
namespace Game {

    public class DatabaseTestMediator : Mediator {
        [Inject]
        public DatabaseTestView view { get; set; }

        [Inject]
        public AddSoftCurrencyLogSignal addSoftCurrencyLog { get; set; }

        public override void OnRegister() {
            TestAddSoftCurrencyLog();
        }

        private void TestAddSoftCurrencyLog() {
            SoftCurrencyLogData depositLog = new SoftCurrencyLogData();
            depositLog.Action = SoftCurrencyAction.DEPOSIT;
            depositLog.Value = 12345;
            depositLog.Actor = "Test Actor";
            // StrangeIoC's Dispatch runs the listeners and the bound command synchronously, so the
            // log line follows the handling.
            addSoftCurrencyLog.Dispatch(depositLog);
            UnityEngine.Debug.Log("addSoftCurrencyLog DEPOSIT");

            // A separate data object is used, so the deposit object is left unchanged after its
            // dispatch.
            SoftCurrencyLogData withdrawLog = new SoftCurrencyLogData();
            withdrawLog.Action = SoftCurrencyAction.WITHDRAW;
            withdrawLog.Value = 54321;
            withdrawLog.Actor = "Test Actor";
            addSoftCurrencyLog.Dispatch(withdrawLog);
            UnityEngine.Debug.Log("addSoftCurrencyLog WITHDRAW");
        }

    }
}
