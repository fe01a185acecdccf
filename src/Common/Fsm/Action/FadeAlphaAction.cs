/*
 * Base for FSM actions that move an alpha value from a start to an end over time, with subclasses
 * supplying SetAlpha to apply it. Init stores the values, OnEnter restarts the countdown and
 * applies the start alpha, and each OnUpdate advances the timer and applies the interpolated value
 * until the countdown elapses.
 */
using UnityEngine;

namespace Common.Fsm.Action {
    /// <summary>Fades an alpha over a duration on a named clock, then sends the finish event if one is set.</summary>
    public abstract class FadeAlphaAction : FsmActionAdapter {
        private readonly CountdownTimer timer;
        private float alphaFrom;
        private float alphaTo;
        private float duration;
        private string finishEvent;

        protected FadeAlphaAction(FsmState owner, string timeReferenceName) : base(owner) {
            // Init and OnEnter both reset the countdown to duration, so this 1 applies only until
            // one of them runs.
            timer = new CountdownTimer(1, timeReferenceName);
        }

        protected void Init(float alphaFrom, float alphaTo, float duration, string finishEvent) {
            this.alphaFrom = alphaFrom;
            this.alphaTo = alphaTo;
            this.duration = duration;
            this.finishEvent = finishEvent;
            timer.Reset(duration);
        }

        public override void OnEnter() {
            timer.Reset(duration);
            SetAlpha(alphaFrom);
        }

        public override void OnUpdate() {
            timer.Update();
            // With a duration of 0 the first update already counts as elapsed, so the alpha jumps
            // straight to alphaTo.
            if (!timer.HasElapsed()) {
                SetAlpha(Mathf.Lerp(alphaFrom, alphaTo, timer.GetRatio()));
                return;
            }
            SetAlpha(alphaTo);
            // This runs on every update after the countdown elapses, for as long as the state
            // stays current.
            if (!string.IsNullOrEmpty(finishEvent)) {
                GetOwner().SendEvent(finishEvent);
            }
        }

        protected abstract void SetAlpha(float alpha);
    }
}
