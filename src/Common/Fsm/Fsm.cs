/*
 * Keeps named states and a current state: AddState builds them, Start enters the first, Update
 * forwards to the current state's actions, and SendEvent follows the current state's transition
 * for an event. Every change goes through ChangeState, which exits the old state before entering
 * the new one and bumps a counter that FsmState reads to stop running actions once a change
 * happened mid-loop.
 */
using System.Collections.Generic;

namespace Common.Fsm {
    /// <summary>A finite state machine of named states, driven by events and Update.</summary>
    public class Fsm {
        private readonly string name;
        private readonly Dictionary<string, FsmState> states = new Dictionary<string, FsmState>();
        private FsmState currentState;
        // Counts state changes, so a state stops running its actions once one happened.
        private int transitionCount;

        public Fsm(string name) {
            this.name = name;
        }

        public FsmState AddState(string stateName) {
            // State names must be unique within a machine; if the assertion lets execution go on,
            // the indexer below replaces the earlier state.
            Assertion.Assert(!states.ContainsKey(stateName), name + " already has state " + stateName);
            FsmState state = new FsmState(stateName, this);
            states[stateName] = state;
            return state;
        }

        public FsmState GetCurrentState() {
            return currentState;
        }

        public void Start(string stateName) {
            FsmState state;
            states.TryGetValue(stateName, out state);
            Assertion.AssertNotNull(state, name + " state " + stateName);
            // Calling Start while already running exits the current state first, as any transition
            // does.
            ChangeState(state);
        }

        public void Update() {
            if (currentState != null) {
                currentState.DoUpdate();
            }
        }

        public void SendEvent(string eventId) {
            if (currentState == null) {
                return;
            }
            // Events with no transition from the current state are ignored.
            FsmState next = currentState.GetTransition(eventId);
            if (next != null) {
                ChangeState(next);
            }
        }

        internal int TransitionCount {
            get { return transitionCount; }
        }

        private void ChangeState(FsmState next) {
            FsmState previous = currentState;
            // The count goes up before exit and enter run, so a loop still running the previous
            // state's actions sees the change and stops.
            transitionCount++;
            if (previous != null) {
                previous.DoExit();
            }
            // currentState is set before DoEnter, so an event sent by an entering action is
            // matched against the new state's transitions.
            currentState = next;
            next.DoEnter();
        }
    }
}
