/*
 * Behaviour-tree condition that succeeds while the defender's path crawler still has path steps
 * left and fails once none remain.
 */
using BananaTree;

namespace Game
{
    [ActionGroup("Game.Defender")]
    public class DefenderHasMorePaths : BntCachedComponentAction<Defender>
    {
        public override BntResult Start()
        {
            return GetCachedComponent().HasMorePaths() ? BntResult.SUCCESS : BntResult.FAILED;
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
