namespace Common.Fsm {
    /// <summary>Something a state does on entry, on each update and on exit.</summary>
    public interface FsmAction {
        FsmState GetOwner();

        void OnEnter();

        void OnUpdate();

        void OnExit();
    }
}
