using strange.extensions.command.impl;

namespace Game {
    /// <summary>Does nothing; binds the signals this context leaves unhandled.</summary>
    public class NullCommand : Command {
        public override void Execute() {
        }
    }
}
