using Common;
using Common.Fsm;
using Common.Fsm.Action;

namespace Game
{
	/// <summary>
	/// Posts NoCrawlersForTooLong once the field has been empty for 8 seconds of world time.
	/// Counting is paused while a level warning is showing.
	/// </summary>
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
			FsmState idle = this.fsm.AddState("Idle");
			FsmState checkForEmpty = this.fsm.AddState("CheckForEmpty");
			FsmState wait = this.fsm.AddState("Wait");
			FsmState notifyEndWave = this.fsm.AddState("NotifyEndWave");
			TimedWaitAction timedWaitAction = new TimedWaitAction(wait, "WorldTime", "Finished");
			timedWaitAction.Init(8f);
			wait.AddAction(timedWaitAction);
			notifyEndWave.AddAction(new FsmDelegateAction(notifyEndWave, delegate(FsmState owner)
			{
				FrequentNotifications.Post("NoCrawlersForTooLong");
				owner.SendEvent("Finished");
			}));
			// A warning that starts while Idle keeps it Idle; only the end of a warning starts the
			// empty check.
			idle.AddTransition("LevelWarningStarted", idle);
			idle.AddTransition("LevelWarningEnded", checkForEmpty);
			// Only an empty event starts the wait. If the field is already empty when the warning
			// ends, no timer runs until a crawler is added and removed again.
			checkForEmpty.AddTransition("CrawlersEmpty", wait);
			checkForEmpty.AddTransition("LevelWarningStarted", idle);
			checkForEmpty.AddTransition("CrawlerAdded", checkForEmpty);
			// A new crawler during the wait cancels it, and the wait restarts on the next empty
			// event.
			wait.AddTransition("CrawlerAdded", checkForEmpty);
			wait.AddTransition("Finished", notifyEndWave);
			wait.AddTransition("LevelWarningStarted", idle);
			// After notifying, it goes back to Idle and stays there until the next
			// LevelWarningEnded.
			notifyEndWave.AddTransition("Finished", idle);
			this.fsm.Start("Idle");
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
