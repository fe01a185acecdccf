/*
 * Behaviour-tree action that runs the defender's death steps (clearing the target, hiding the unit
 * and notifying its building) and always succeeds.
 */
using BananaTree;

namespace Game
{
    [ActionGroup("Game.Defender")]
    public class DefenderDie : BntCachedComponentAction<Defender>
    {
        public override BntResult Start()
        {
            GetCachedComponent().Die();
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
