/*
 * Lets an FSM action be built from up to three delegates for enter, update and exit, each handed
 * the owning state.
 */
namespace Common.Fsm {
    /// <summary>
    /// Routines receive the state they belong to, whose SendEvent reaches the whole machine.
    /// </summary>
    public delegate void FsmActionRoutine(FsmState owner);

    /// <summary>An action made of routines; null routines are skipped.</summary>
    public class FsmDelegateAction : FsmActionAdapter {
        private readonly FsmActionRoutine onEnter;
        private readonly FsmActionRoutine onUpdate;
        private readonly FsmActionRoutine onExit;

        /// <summary>
        /// Only an enter routine; update and exit are null and so do nothing.
        /// </summary>
        public FsmDelegateAction(FsmState owner, FsmActionRoutine onEnter) : this(owner, onEnter, null) {
        }

        public FsmDelegateAction(FsmState owner, FsmActionRoutine onEnter, FsmActionRoutine onUpdate,
                                 FsmActionRoutine onExit = null) : base(owner) {
            this.onEnter = onEnter;
            this.onUpdate = onUpdate;
            this.onExit = onExit;
        }

        public override void OnEnter() {
            if (onEnter != null) {
                onEnter(GetOwner());
            }
        }

        public override void OnUpdate() {
            if (onUpdate != null) {
                onUpdate(GetOwner());
            }
        }

        public override void OnExit() {
            if (onExit != null) {
                onExit(GetOwner());
            }
        }
    }
}
