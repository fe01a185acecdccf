/*
 * A state's actions run in the order they were added, and its transitions map event ids to target
 * states of the same machine. The Fsm calls DoEnter, DoUpdate and DoExit; enter and update stop
 * early once the machine's transition count moves, while exit always runs every action.
 */
using System.Collections.Generic;

namespace Common.Fsm {
    /// <summary>A state of an Fsm: its actions and its event transitions.</summary>
    public class FsmState {
        private readonly string name;
        private readonly Fsm owner;
        private readonly List<FsmAction> actions = new List<FsmAction>();
        private readonly Dictionary<string, FsmState> transitions = new Dictionary<string, FsmState>();

        internal FsmState(string name, Fsm owner) {
            this.name = name;
            this.owner = owner;
        }

        public string GetName() {
            return name;
        }

        public void AddAction(FsmAction action) {
            actions.Add(action);
        }

        public void AddTransition(string eventId, FsmState to) {
            // A second transition for the same event replaces the first.
            transitions[eventId] = to;
        }

        public void SendEvent(string eventId) {
            // Forwards to the machine, so the event is matched against the machine's current
            // state, which may not be this one.
            owner.SendEvent(eventId);
        }

        internal FsmState GetTransition(string eventId) {
            FsmState to;
            transitions.TryGetValue(eventId, out to);
            return to;
        }

        internal void DoEnter() {
            int count = owner.TransitionCount;
            // The count is read once; if action A in [A, B] sends an event that changes state, the
            // count no longer matches and B is skipped.
            for (int i = 0; i < actions.Count && count == owner.TransitionCount; i++) {
                actions[i].OnEnter();
            }
        }

        internal void DoUpdate() {
            int count = owner.TransitionCount;
            for (int i = 0; i < actions.Count && count == owner.TransitionCount; i++) {
                actions[i].OnUpdate();
            }
        }

        internal void DoExit() {
            // Exit has no such check, so every action gets OnExit even when the state is left from
            // inside one of them.
            for (int i = 0; i < actions.Count; i++) {
                actions[i].OnExit();
            }
        }
    }
}
