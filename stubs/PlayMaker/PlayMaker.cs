// Stand-in for the PlayMaker visual state machine plug-in: the FSM component's event broadcast and the base of the
// custom actions its states run. No PlayMaker FSM assets exist here, so a broadcast event reaches no state machine.
using System;
using UnityEngine;

/// <summary>A PlayMaker state machine on an object; BroadcastEvent sends an event to every one of them.</summary>
public class PlayMakerFSM : MonoBehaviour {
    public static void BroadcastEvent(string fsmEventName) {
    }
}

namespace HutongGames.PlayMaker {
    /// <summary>Groups a custom action in PlayMaker's action browser.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ActionCategoryAttribute : Attribute {
        public ActionCategoryAttribute(string category) {
        }
    }

    /// <summary>A string variable of a state machine, set in its inspector.</summary>
    [Serializable]
    public class FsmString {
        public string Value;
    }

    /// <summary>An action of a PlayMaker state: OnEnter runs when the state is entered; Finish ends the action.</summary>
    public abstract class FsmStateAction {
        private bool finished;

        public virtual void OnEnter() {
        }

        public void Finish() {
            finished = true;
        }
    }
}
