/*
 * Behaviour-tree action that registers the defender as attacking its current target, failing when
 * the target is missing or no longer valid, or when the session refuses.
 */
using BananaTree;

namespace Game
{
    [ActionGroup("Game.Defender")]
    public class RegisterAsAttackerToTarget : BntCachedComponentAction<Defender>
    {
        public override BntResult Start()
        {
            return GetCachedComponent().RegisterAsAttackingToTarget() ? BntResult.SUCCESS : BntResult.FAILED;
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
