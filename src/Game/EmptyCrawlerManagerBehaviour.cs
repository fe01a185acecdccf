/*
 * State machine that posts NoCrawlersForTooLong when no crawler appears for WAIT_TIME on the
 * WorldTime timer after a level warning ends. It sits in Idle until LevelWarningEnded and then
 * moves to CheckForEmpty. A CrawlersEmpty event there starts Wait, and when the timer sends
 * Finished the NotifyEndWave state posts the notification and returns to Idle. CrawlerAdded during
 * Wait goes back to CheckForEmpty, and LevelWarningStarted from CheckForEmpty or Wait returns to
 * Idle. Update must be called every frame for the timer to advance.
 */
using Common;
using Common.Fsm;
using Common.Fsm.Action;

namespace Game
{
	public class EmptyCrawlerManagerBehaviour
	{
		public const string LEVEL_WARNING_STARTED = "LevelWarningStarted";

		public const string LEVEL_WARNING_ENDED = "LevelWarningEnded";

		public const string CRAWLERS_EMPTY = "CrawlersEmpty";

		public const string CRAWLER_ADDED = "CrawlerAdded";

		public const string FINISHED = "Finished";

		private const string IDLE = "Idle";

		private const int WAIT_TIME = 8;

		private Fsm fsm;

		public EmptyCrawlerManagerBehaviour()
		{
			this.PrepareFsm();
		}

		private void PrepareFsm()
		{
			this.fsm = new Fsm("EmptyCrawlerManagerBehaviour");
			FsmState idle = this.fsm.AddState(IDLE);
			FsmState checkForEmpty = this.fsm.AddState("CheckForEmpty");
			FsmState wait = this.fsm.AddState("Wait");
			FsmState notifyEndWave = this.fsm.AddState("NotifyEndWave");
			TimedWaitAction timedWaitAction = new TimedWaitAction(wait, "WorldTime", FINISHED);
			// The wait is 8 on the WorldTime timer, and TimedWaitAction sends Finished when it
			// elapses.
			timedWaitAction.Init(WAIT_TIME);
			wait.AddAction(timedWaitAction);
			notifyEndWave.AddAction(new FsmDelegateAction(notifyEndWave, delegate(FsmState owner)
			{
				// Sending Finished right after posting moves the machine back to Idle, so the
				// notification is posted once for each empty stretch.
				FrequentNotifications.Post("NoCrawlersForTooLong");
				owner.SendEvent(FINISHED);
			}));
			idle.AddTransition(LEVEL_WARNING_STARTED, idle);
			idle.AddTransition(LEVEL_WARNING_ENDED, checkForEmpty);
			checkForEmpty.AddTransition(CRAWLERS_EMPTY, wait);
			checkForEmpty.AddTransition(LEVEL_WARNING_STARTED, idle);
			checkForEmpty.AddTransition(CRAWLER_ADDED, checkForEmpty);
			wait.AddTransition(CRAWLER_ADDED, checkForEmpty);
			wait.AddTransition(FINISHED, notifyEndWave);
			wait.AddTransition(LEVEL_WARNING_STARTED, idle);
			notifyEndWave.AddTransition(FINISHED, idle);
			this.fsm.Start(IDLE);
		}

		public void Update()
		{
			this.fsm.Update();
		}

		public void SendEvent(string eventId)
		{
			this.fsm.SendEvent(eventId);
		}
	}
}
