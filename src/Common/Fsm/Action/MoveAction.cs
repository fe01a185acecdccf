/*
 * Moves a transform between two positions over time as an FSM action. Init stores target,
 * endpoints, duration, event and space; OnEnter restarts the countdown and places the target at
 * the start; each OnUpdate advances the timer and interpolates, then holds the end position and
 * sends the finish event once time is up.
 */
using UnityEngine;

namespace Common.Fsm.Action {
    /// <summary>Moves a transform over a duration (local or world position), then sends the finish event if one is set.</summary>
    public class MoveAction : FsmActionAdapter {
        private readonly CountdownTimer timer;
        private Transform target;
        private Vector3 positionFrom;
        private Vector3 positionTo;
        private float duration;
        private string finishEvent;
        private Space space;

        public MoveAction(FsmState owner, string timeReferenceName) : base(owner) {
            // Init and OnEnter reset the countdown to duration, so this 1 applies only until one
            // of them runs.
            timer = new CountdownTimer(1, timeReferenceName);
        }

        public void Init(Transform target, Vector3 positionFrom, Vector3 positionTo, float duration, string finishEvent,
                         Space space) {
            this.target = target;
            this.positionFrom = positionFrom;
            this.positionTo = positionTo;
            this.duration = duration;
            this.finishEvent = finishEvent;
            this.space = space;
            timer.Reset(duration);
        }

        public override void OnEnter() {
            timer.Reset(duration);
            // Entering snaps the target to the start, so a re-entered state replays the whole
            // move.
            SetPosition(positionFrom);
        }

        public override void OnUpdate() {
            timer.Update();
            if (!timer.HasElapsed()) {
                // With from (0,0,0), to (4,2,0) and a ratio of 0.5 the target is placed at
                // (2,1,0).
                SetPosition(Vector3.Lerp(positionFrom, positionTo, timer.GetRatio()));
                return;
            }
            SetPosition(positionTo);
            if (!string.IsNullOrEmpty(finishEvent)) {
                GetOwner().SendEvent(finishEvent);
            }
        }

        private void SetPosition(Vector3 position) {
            // Space.Self writes localPosition, relative to the parent; any other value writes the
            // world position.
            if (space == Space.Self) {
                target.localPosition = position;
            } else {
                target.position = position;
            }
        }
    }
}
