/*
 * Behaviour-tree action that asks the defender to look for a new or better target, succeeding only
 * when one was taken or swapped in; Update and FixedUpdate always report success.
 */
using BananaTree;

namespace Game
{
    [ActionGroup("Game.Defender")]
    public class CheckForTargets : BntCachedComponentAction<Defender>
    {
        public override BntResult Start()
        {
            if (GetCachedComponent().CheckForTargets())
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
