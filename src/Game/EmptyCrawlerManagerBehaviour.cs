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
			FsmState fsmState = this.fsm.AddState("Idle");
			FsmState fsmState2 = this.fsm.AddState("CheckForEmpty");
			FsmState fsmState3 = this.fsm.AddState("Wait");
			FsmState fsmState4 = this.fsm.AddState("NotifyEndWave");
			TimedWaitAction timedWaitAction = new TimedWaitAction(fsmState3, "WorldTime", "Finished");
			timedWaitAction.Init(8f);
			fsmState3.AddAction(timedWaitAction);
			fsmState4.AddAction(new FsmDelegateAction(fsmState4, delegate(FsmState owner)
			{
				FrequentNotifications.Post("NoCrawlersForTooLong");
				owner.SendEvent("Finished");
			}));
			// A warning that starts while Idle keeps it Idle; only the end of a warning starts the
			// empty check.
			fsmState.AddTransition("LevelWarningStarted", fsmState);
			fsmState.AddTransition("LevelWarningEnded", fsmState2);
			// Only an empty event starts the wait. If the field is already empty when the warning
			// ends, no timer runs until a crawler is added and removed again.
			fsmState2.AddTransition("CrawlersEmpty", fsmState3);
			fsmState2.AddTransition("LevelWarningStarted", fsmState);
			fsmState2.AddTransition("CrawlerAdded", fsmState2);
			// A new crawler during the wait cancels it, and the wait restarts on the next empty
			// event.
			fsmState3.AddTransition("CrawlerAdded", fsmState2);
			fsmState3.AddTransition("Finished", fsmState4);
			fsmState3.AddTransition("LevelWarningStarted", fsmState);
			// After notifying, it goes back to Idle and stays there until the next
			// LevelWarningEnded.
			fsmState4.AddTransition("Finished", fsmState);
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
