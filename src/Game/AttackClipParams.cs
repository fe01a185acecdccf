namespace Game {
    /// <summary>The attack and ready animation clip names of a unit for each of the four directions.</summary>
    public class AttackClipParams {
        /// <summary>The attack clip of one direction and the ready clip that follows it.</summary>
        public class Pair {
            public Pair(string attackClip, string readyClip) {
                AttackClip = attackClip;
                ReadyClip = readyClip;
            }

            public string AttackClip { get; private set; }
            public string ReadyClip { get; private set; }
        }

        public AttackClipParams(string upAttack, string upReady, string downAttack, string downReady,
                string rightAttack, string rightReady, string leftAttack, string leftReady) {
            Up = new Pair(upAttack, upReady);
            Down = new Pair(downAttack, downReady);
            Right = new Pair(rightAttack, rightReady);
            Left = new Pair(leftAttack, leftReady);
        }

        public Pair Up { get; private set; }
        public Pair Down { get; private set; }
        public Pair Right { get; private set; }
        public Pair Left { get; private set; }
    }
}
