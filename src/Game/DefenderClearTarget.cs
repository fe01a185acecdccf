/*
 * Behaviour-tree action that drops the defender's current target and combat session and always
 * succeeds, even when there was no target.
 */
using BananaTree;

namespace Game
{
    [ActionGroup("Game.Defender")]
    public class DefenderClearTarget : BntCachedComponentAction<Defender>
    {
        public override BntResult Start()
        {
            GetCachedComponent().ClearTarget();
            return BntResult.SUCCESS;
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
