namespace Common.Fsm {
    /// <summary>Base action with empty hooks; subclasses override what they need.</summary>
    public abstract class FsmActionAdapter : FsmAction {
        private readonly FsmState owner;

        protected FsmActionAdapter(FsmState owner) {
            this.owner = owner;
        }

        public FsmState GetOwner() {
            return owner;
        }

        public virtual void OnEnter() {
        }

        public virtual void OnUpdate() {
        }

        public virtual void OnExit() {
        }
    }
}
