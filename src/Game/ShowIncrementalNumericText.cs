/*
 * FSM action that counts a number shown on a text mesh from one value to another over a duration,
 * with an optional prefix. Init must be called before the state is entered. OnEnter shows the
 * start value and resets the timer, OnUpdate interpolates by the timer ratio on each tick, and
 * Finish shows the end value and sends the optional finish event to the owning state.
 */
using Common;
using Common.Fsm;
using Common.Time;
using UnityEngine;

namespace Game {
    /// <summary>
    ///     Shows a numeric text that increments gradually.
    ///     Note that the textMesh will show a text prepended with the prefix. e.g, if prefix is "HP: " and number is 2, the
    ///     textMesh will show "HP: 2"
    /// </summary>
    public class ShowIncrementalNumericText : FsmActionAdapter {
        private tk2dTextMesh textMesh;
        private int numberFrom;
        private int numberTo;
        private float duration;
        private string prefix;
        private string finishEvent;

        private CountdownTimer timer;

        public ShowIncrementalNumericText(FsmState owner, string timeReferenceName) : base(owner) {
            // The one-second time is replaced by Reset in OnEnter, so only the time reference name
            // given here takes effect.
            timer = new CountdownTimer(1.0f, timeReferenceName);
        }

        public void Init(tk2dTextMesh textMesh, int numberFrom, int numberTo, float duration, string prefix, string finishEvent) {
            this.textMesh = textMesh;
            this.numberFrom = numberFrom;
            this.numberTo = numberTo;
            this.duration = duration;
            this.prefix = prefix;
            this.finishEvent = finishEvent;
        }

        public override void OnEnter() {
            // A zero duration or equal endpoints jump straight to the final value and event, with
            // no ticking.
            if (Comparison.TolerantEquals(duration, 0.0f)) {
                Finish();
                return;
            }

            if (numberFrom == numberTo) {
                Finish();
                return;
            }

            SetText(numberFrom);
            timer.Reset(duration);
        }

        public override void OnUpdate() {
            timer.Update();

            if (timer.HasElapsed()) {
                Finish();
                return;
            }

            float currentValue = Mathf.Lerp(numberFrom, numberTo, timer.GetRatio());
            // Values are rounded up. Counting from 0 to 10 shows 3 at ratio 0.25 (2.5 rounded up),
            // and counting down from 10 to 0 shows 8 there (7.5 rounded up), so counting down
            // stays nearer the start value.
            SetText(Mathf.CeilToInt(currentValue));
        }

        private void SetText(int value) {
            if (string.IsNullOrEmpty(prefix)) {
                textMesh.SetText(value.ToString());
            } else {
                textMesh.SetText(prefix + value.ToString());
            }
        }

        private void Finish() {
            SetText(numberTo);

            if (!string.IsNullOrEmpty(finishEvent)) {
                GetOwner().SendEvent(finishEvent);
            }
        }
    }
}
