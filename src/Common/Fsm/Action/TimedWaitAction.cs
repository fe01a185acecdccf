/*
 * An FSM action that counts down a wait time on a named time reference and sends a fixed finish
 * event once the time has passed.
 */
namespace Common.Fsm.Action {
    /// <summary>Waits a given time on a time reference, then sends its finish event.</summary>
    public class TimedWaitAction : FsmActionAdapter {
        private readonly CountdownTimer timer;
        private readonly string finishEvent;
        private float waitTime;

        public TimedWaitAction(FsmState owner, string timeReferenceName, string finishEvent) : base(owner) {
            this.finishEvent = finishEvent;
            timer = new CountdownTimer(1, timeReferenceName);
        }

        public void Init(float waitTime) {
            this.waitTime = waitTime;
            timer.Reset(waitTime);
        }

        public float GetRatio() {
            // Progress of the wait: 0 at the start, 1 once it has elapsed or when waitTime is 0 or
            // less.
            return timer.GetRatio();
        }

        public override void OnEnter() {
            timer.Reset(waitTime);
        }

        public override void OnUpdate() {
            timer.Update();
            // The event is sent on every update after the wait elapses, for as long as the state
            // stays current.
            if (timer.HasElapsed() && !string.IsNullOrEmpty(finishEvent)) {
                GetOwner().SendEvent(finishEvent);
            }
        }
    }
}
