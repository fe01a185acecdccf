/*
 * Behaviour-tree action that starts healing over time on the HealOverTime component of the same
 * object and always succeeds.
 */
using BananaTree;

namespace Game
{
    [ActionGroup("Game.Defender")]
    public class StartHealing : BntCachedComponentAction<HealOverTime>
    {
        public override BntResult Start()
        {
            GetCachedComponent().StartHealing();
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
