/*
 * Behaviour-tree condition that tests attack range on Start and again on each Update, while
 * FixedUpdate only reports running, so the result follows the target as it moves.
 */
using BananaTree;

namespace Game
{
    [ActionGroup("Game.Defender")]
    public class IsTargetWithinAttackRange : BntCachedComponentAction<Defender>
    {
        public override BntResult Start()
        {
            return Evaluate();
        }

        public override BntResult Update()
        {
            return Evaluate();
        }

        public override BntResult FixedUpdate()
        {
            return BntResult.RUNNING;
        }

        private BntResult Evaluate()
        {
            return GetCachedComponent().IsTargetWithinAttackRange() ? BntResult.SUCCESS : BntResult.FAILED;
        }
    }
}
