/*
 * Watches the soft currency balance and, once it reaches the threshold, waits a set time on the
 * SystemTime timer and then posts PersistentDataTampered. Checks run every 10 seconds after a
 * 10-second delay, and also on currency withdrawal, deposit, title load and level load
 * notifications. A check does nothing while the state machine has a current state, so a wait
 * already under way is not restarted.
 */
using Common.Notification;
using Common.Fsm;
using Common.Fsm.Action;
using Common.Query;
using UnityEngine;

namespace Game
{
	public class SafetyChecker : MonoBehaviour, NotificationHandler
	{
		private const string WAIT = "Wait";
		private const string FINISHED = "Finished";

		/// <summary>
		/// Default 5 * 60 = 300 seconds, handed to the timed wait action in PrepareFsm during
		/// Awake, so later changes have no effect.
		/// </summary>
		[SerializeField]
		private float waitSeconds = 5 * 60;

		[SerializeField]
		private int softCurrencyTreshold = 100000;

		private Fsm fsm;

		private void Awake()
		{
			this.PrepareFsm();

			this.InvokeRepeating("CheckSafety", 10f, 10f);

			NotificationSystem.GetInstance().AddHandler(this);
		}

		private void OnDestroy()
		{
			NotificationSystem.GetInstance().RemoveHandler(this);
		}

		private void Update()
		{
			this.fsm.Update();
		}

		private void PrepareFsm()
		{
			this.fsm = new Fsm("AntiPiracy");

			var waitState = this.fsm.AddState(WAIT);
			var tamperedState = this.fsm.AddState("NotifyTampered");

			var timedAction = new TimedWaitAction(waitState, "SystemTime", FINISHED);
			timedAction.Init(this.waitSeconds);

			waitState.AddAction(timedAction);

			tamperedState.AddAction(new FsmDelegateAction(tamperedState, owner =>
			{
				NotificationSystem.GetInstance().Post("PersistentDataTampered");
			}));

			waitState.AddTransition(FINISHED, tamperedState);
		}

		public string GetNotificationHandlerId()
		{
			return "AntiPiracy";
		}

		public void HandleNotification(Notification notification)
		{
			switch (notification.GetId())
			{
				case "WithdrawSoftCurrency":
				case "DepositSoftCurrency":
				case "TitleLoaded":
				case "LevelLoaded":
					this.CheckSafety();
					break;
			}
		}

		private void CheckSafety()
		{
			if (this.fsm.GetCurrentState() != null)
			{
				return;
			}

			var infoIsSafe = true;
			var softCurrencyCount = QuerySystem.Query<int>("GetSoftCurrencyCount");
			if (softCurrencyCount >= this.softCurrencyTreshold || !infoIsSafe)
			{
				this.fsm.Start(WAIT);
			}
		}
	}
}
