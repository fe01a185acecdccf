using System.Collections.Generic;

namespace BananaTree {
    /// <summary>Base of the nodes with children.</summary>
    public abstract class BntComposite : BntNode {
        protected readonly List<BntNode> children = new List<BntNode>();

        protected BntComposite(string name) : base(name) {
        }

        public void AddChild(BntNode child) {
            children.Add(child);
        }

        internal override void Reset() {
            foreach (BntNode child in children) {
                child.Reset();
            }
        }
    }

    /// <summary>Runs children in order while each gives `goOn`; any other result ends the run with that result.</summary>
    public abstract class BntOrderedComposite : BntComposite {
        private readonly BntResult goOn;
        private int current;

        protected BntOrderedComposite(string name, BntResult goOn) : base(name) {
            this.goOn = goOn;
        }

        public override BntResult Start() {
            current = 0;
            return Run(true);
        }

        public override BntResult Update() {
            return Run(false);
        }

        public override BntResult FixedUpdate() {
            return current < children.Count ? children[current].FixedUpdate() : goOn;
        }

        private BntResult Run(bool start) {
            for (; current < children.Count; current++, start = true) {
                BntNode child = children[current];
                BntResult result = start ? child.Start() : child.Update();
                if (result != goOn) {
                    return result;
                }
            }
            return goOn;
        }
    }

    /// <summary>Stops at the first child that does not fail; fails when all fail.</summary>
    public class BntSelector : BntOrderedComposite {
        public BntSelector(string name) : base(name, BntResult.FAILED) {
        }
    }

    /// <summary>Stops at the first child that does not succeed; succeeds when all succeed.</summary>
    public class BntSequence : BntOrderedComposite {
        public BntSequence(string name) : base(name, BntResult.SUCCESS) {
        }
    }

    /// <summary>Starts all children, then updates all of them every tick (finished ones too);
    /// fails at the first failing child, succeeds when all succeed in one tick.</summary>
    public class BntParallel : BntComposite {
        public BntParallel(string name) : base(name) {
        }

        public override BntResult Start() {
            return Run(true);
        }

        public override BntResult Update() {
            return Run(false);
        }

        public override BntResult FixedUpdate() {
            foreach (BntNode child in children) {
                child.FixedUpdate();
            }
            return BntResult.RUNNING;
        }

        private BntResult Run(bool start) {
            BntResult total = BntResult.SUCCESS;
            foreach (BntNode child in children) {
                BntResult result = start ? child.Start() : child.Update();
                if (result == BntResult.FAILED) {
                    return BntResult.FAILED;
                }
                if (result == BntResult.RUNNING) {
                    total = BntResult.RUNNING;
                }
            }
            return total;
        }
    }

    /// <summary>Runs its child to completion once, then fails until the tree is reset.</summary>
    public class BntExecuteOnce : BntNode {
        private readonly BntNode child;
        private bool done;

        public BntExecuteOnce(BntNode child) : base("ExecuteOnce") {
            this.child = child;
        }

        public override BntResult Start() {
            return done ? BntResult.FAILED : Finish(child.Start());
        }

        public override BntResult Update() {
            return Finish(child.Update());
        }

        public override BntResult FixedUpdate() {
            return child.FixedUpdate();
        }

        internal override void Reset() {
            done = false;
            child.Reset();
        }

        private BntResult Finish(BntResult result) {
            done = result != BntResult.RUNNING;
            return result;
        }
    }
}
