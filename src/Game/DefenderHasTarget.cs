/*
 * Behaviour-tree condition that succeeds when the defender holds a combat session, whether or not
 * its target is still alive.
 */
using BananaTree;

namespace Game
{
    [ActionGroup("Game.Defender")]
    public class DefenderHasTarget : BntCachedComponentAction<Defender>
    {
        public override BntResult Start()
        {
            return GetCachedComponent().HasTarget() ? BntResult.SUCCESS : BntResult.FAILED;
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
