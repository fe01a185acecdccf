namespace BananaTree {
    /// <summary>A tree node: Start runs on entry, Update on later ticks while it answers RUNNING.</summary>
    public abstract class BntNode {
        protected BntNode(string name) {
            Name = name;
        }

        public string Name { get; private set; }

        public abstract BntResult Start();
        public abstract BntResult Update();
        public abstract BntResult FixedUpdate();

        /// <summary>Clears once-only state (ExecuteOnce) in this node and below.</summary>
        internal virtual void Reset() {
        }
    }

    /// <summary>Runs a root node one tick per Update; when the root finishes the next tick starts it again.</summary>
    public class BntTree {
        private readonly BntNode root;
        private bool running;

        public BntTree(string name, BntNode root) {
            Name = name;
            this.root = root;
        }

        public string Name { get; private set; }

        public void Update() {
            BntResult result = running ? root.Update() : root.Start();
            running = result == BntResult.RUNNING;
        }

        public void FixedUpdate() {
            if (running) {
                root.FixedUpdate();
            }
        }

        public void Reset() {
            running = false;
            root.Reset();
        }
    }
}
