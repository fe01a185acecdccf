/*
 * Behaviour-tree action that puts the defender back at its rally start point with its life reset
 * and its view shown, always succeeding.
 */
using BananaTree;

namespace Game
{
    [ActionGroup("Game.Defender")]
    public class DefenderRespawn : BntCachedComponentAction<Defender>
    {
        public override BntResult Start()
        {
            GetCachedComponent().Respawn();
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
