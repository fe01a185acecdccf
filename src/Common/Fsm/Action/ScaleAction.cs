/*
 * Scales a transform's localScale between two values over time as an FSM action. OnEnter restarts
 * the countdown and applies the start scale; each OnUpdate advances the timer and interpolates,
 * then holds the end scale and sends the finish event once elapsed.
 */
using UnityEngine;

namespace Common.Fsm.Action {
    /// <summary>Scales a transform (localScale) over a duration, then sends the finish event if one is set.</summary>
    public class ScaleAction : FsmActionAdapter {
        private readonly CountdownTimer timer;
        private Transform target;
        private Vector3 scaleFrom;
        private Vector3 scaleTo;
        private float duration;
        private string finishEvent;

        public ScaleAction(FsmState owner, string timeReferenceName) : base(owner) {
            timer = new CountdownTimer(1, timeReferenceName);
        }

        /// <summary>
        /// finishEvent defaults to null, in which case the scale simply stays at scaleTo once
        /// finished.
        /// </summary>
        public void Init(Transform target, Vector3 scaleFrom, Vector3 scaleTo, float duration, string finishEvent = null) {
            this.target = target;
            this.scaleFrom = scaleFrom;
            this.scaleTo = scaleTo;
            this.duration = duration;
            this.finishEvent = finishEvent;
            timer.Reset(duration);
        }

        public override void OnEnter() {
            timer.Reset(duration);
            target.localScale = scaleFrom;
        }

        public override void OnUpdate() {
            timer.Update();
            if (!timer.HasElapsed()) {
                // From (1,1,1) to (3,3,3) at a ratio of 0.25 this gives (1.5,1.5,1.5).
                target.localScale = Vector3.Lerp(scaleFrom, scaleTo, timer.GetRatio());
                return;
            }
            target.localScale = scaleTo;
            if (!string.IsNullOrEmpty(finishEvent)) {
                GetOwner().SendEvent(finishEvent);
            }
        }
    }
}
