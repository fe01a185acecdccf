/*
 * Behaviour-tree action that makes one attack on the defender's current target, failing when the
 * defender is dead or the session refuses the attack.
 */
using BananaTree;

namespace Game
{
    [ActionGroup("Game.Defender")]
    public class DefenderAttack : BntCachedComponentAction<Defender>
    {
        public override BntResult Start()
        {
            return GetCachedComponent().Attack() ? BntResult.SUCCESS : BntResult.FAILED;
        }

        public override BntResult Update()
        {
            return BntResult.SUCCESS;
        }

        public override BntResult FixedUpdate()
        {
            return BntResult.SUCCESS;
        }
    }
}
