/*
 * Defines the leaf actions a tree runs: a base that holds the agent, a base that caches a
 * component, a wrapper around delegates, a timed wait and a mover. Each action reports RUNNING or
 * SUCCESS. Start sets up and may finish at once, while Update advances the action. The wait and
 * the mover look up their named TimeReference on the first Start, keep it, and read its DeltaTime
 * only in Update. Their FixedUpdate always answers RUNNING.
 */
using System;
using Common.Time;
using UnityEngine;

namespace BananaTree {
    /// <summary>Base of leaf actions; a data-loaded action knows the GameObject that runs its tree (Agent).</summary>
    public abstract class BntAction : BntNode {
        /// <summary>
        /// Only the tree loader assigns this, and only for Action elements. Otherwise it stays
        /// null, and GetCachedComponent needs it to be set.
        /// </summary>
        internal GameObject Agent;

        protected BntAction() : base(null) {
        }

        protected BntAction(string name) : base(name) {
        }
    }

    /// <summary>Action working on a component T of its agent, looked up once.</summary>
    public abstract class BntCachedComponentAction<T> : BntAction where T : Component {
        private T component;

        protected T GetCachedComponent() {
            // Unity's == treats a destroyed component as null, so a destroyed component is looked
            // up again. A component the agent lacks is looked up on every call.
            if (component == null) {
                component = Agent.GetComponent<T>();
            }
            return component;
        }
    }

    /// <summary>Action made of delegates; a missing update or fixedUpdate answers SUCCESS.</summary>
    public class BntDelegateAction : BntAction {
        /// <summary>
        /// Only update and fixedUpdate may be null; Start calls start directly.
        /// </summary>
        private readonly Func<BntResult> start;
        private readonly Func<BntResult> update;
        private readonly Func<BntResult> fixedUpdate;

        public BntDelegateAction(string name, Func<BntResult> start, Func<BntResult> update = null,
                Func<BntResult> fixedUpdate = null) : base(name) {
            this.start = start;
            this.update = update;
            this.fixedUpdate = fixedUpdate;
        }

        public override BntResult Start() {
            return start();
        }

        public override BntResult Update() {
            return update == null ? BntResult.SUCCESS : update();
        }

        public override BntResult FixedUpdate() {
            return fixedUpdate == null ? BntResult.SUCCESS : fixedUpdate();
        }
    }

    /// <summary>Waits WaitTime seconds counted on a named Common.Time clock.</summary>
    public class BntTimedWait : BntAction {
        private readonly string timeReferenceName;
        private TimeReference timeReference;
        /// <summary>
        /// Seconds still to wait; Start resets it.
        /// </summary>
        private float remaining;

        public BntTimedWait(string name, string timeReferenceName) : base(name) {
            this.timeReferenceName = timeReferenceName;
            WaitTime = new BntFloat();
        }

        public BntFloat WaitTime { get; private set; }

        public override BntResult Start() {
            if (timeReference == null) {
                timeReference = TimeReferencePool.GetInstance().Get(timeReferenceName);
            }
            // Each Start restarts the countdown from the current WaitTime. A value of 0 or less
            // succeeds straight from Start.
            remaining = WaitTime.Value;
            return remaining > 0 ? BntResult.RUNNING : BntResult.SUCCESS;
        }

        public override BntResult Update() {
            // Example with WaitTime 0.5 and a DeltaTime of 0.2: remaining goes 0.3, 0.1, -0.1, so
            // the third Update returns SUCCESS.
            remaining -= timeReference.DeltaTime;
            return remaining > 0 ? BntResult.RUNNING : BntResult.SUCCESS;
        }

        public override BntResult FixedUpdate() {
            return BntResult.RUNNING;
        }
    }

    /// <summary>Moves `mover` toward TargetPosition at Speed units per second of a named clock;
    /// succeeds once within stopDistance. ignoreZ keeps the mover's z; useLocalPosition moves in the parent's space.</summary>
    public class BntMoveToCheckByDistance : BntAction {
        private readonly Transform mover;
        private readonly bool useLocalPosition;
        private readonly bool ignoreZ;
        private readonly float stopDistance;
        private readonly string timeReferenceName;
        private TimeReference timeReference;

        public BntMoveToCheckByDistance(string name, Transform mover, bool useLocalPosition, bool ignoreZ,
                float stopDistance, string timeReferenceName) : base(name) {
            this.mover = mover;
            this.useLocalPosition = useLocalPosition;
            this.ignoreZ = ignoreZ;
            this.stopDistance = stopDistance;
            this.timeReferenceName = timeReferenceName;
            TargetPosition = new BntVector3();
            Speed = new BntFloat();
        }

        public BntVector3 TargetPosition { get; private set; }
        public BntFloat Speed { get; private set; }

        public override BntResult Start() {
            if (timeReference == null) {
                timeReference = TimeReferencePool.GetInstance().Get(timeReferenceName);
            }
            // A zero step moves nothing and only checks the distance, so a mover already within
            // stopDistance succeeds from Start.
            return Move(0);
        }

        public override BntResult Update() {
            // The step is speed times this frame's clock delta, for example 4 units per second
            // times 0.25 gives 1 unit.
            return Move(Speed.Value * timeReference.DeltaTime);
        }

        public override BntResult FixedUpdate() {
            return BntResult.RUNNING;
        }

        private BntResult Move(float step) {
            Vector3 position = useLocalPosition ? mover.localPosition : mover.position;
            Vector3 target = TargetPosition.Value;
            // With ignoreZ, only x and y count toward the distance, and z is left unchanged.
            if (ignoreZ) {
                target.z = position.z;
            }
            Vector3 delta = target - position;
            float distance = (float)Math.Sqrt(delta.sqrMagnitude);
            // Moves along delta by step / distance of the way. When the step reaches or passes the
            // target, the mover snaps onto it, so it never overshoots. For example, distance 5 and
            // step 2 move 2/5 of delta and leave 3.
            if (distance > step) {
                position = position + delta * (step / distance);
                distance -= step;
            } else {
                position = target;
                distance = 0;
            }
            if (useLocalPosition) {
                mover.localPosition = position;
            } else {
                mover.position = position;
            }
            // With stopDistance 0, only reaching the target counts as success.
            return distance <= stopDistance ? BntResult.SUCCESS : BntResult.RUNNING;
        }
    }
}
