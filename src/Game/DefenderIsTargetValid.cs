/*
 * Behaviour-tree condition that succeeds only when the defender has a session whose target is
 * alive and still passes every targeting check, vision range included.
 */
using BananaTree;

namespace Game
{
    [ActionGroup("Game.Defender")]
    public class DefenderIsTargetValid : BntCachedComponentAction<Defender>
    {
        public override BntResult Start()
        {
            if (GetCachedComponent().IsTargetValid())
            {
                return BntResult.SUCCESS;
            }

            return BntResult.FAILED;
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
