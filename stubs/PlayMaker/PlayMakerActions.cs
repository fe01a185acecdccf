// Stand-in for the PlayMaker visual-scripting plugin's action base: an action is entered by its FSM and finishes.
using System;

namespace HutongGames.PlayMaker {
    public sealed class ActionCategoryAttribute : Attribute {
        public ActionCategoryAttribute(string category) {}
    }

    public class FsmString {
        public string Value { get; set; }
    }

    /// <summary>A state's action; the FSM calls OnEnter on entering the state.</summary>
    public abstract class FsmStateAction {
        public bool Finished { get; private set; }

        public virtual void OnEnter() {}

        public void Finish() { Finished = true; }
    }
}
