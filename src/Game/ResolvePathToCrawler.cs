/*
 * Behaviour-tree action that starts a path search from the defender's tile to its target's tile
 * and always succeeds; it needs a current combat session.
 */
using BananaTree;

namespace Game
{
    [ActionGroup("Game.Defender")]
    public class ResolvePathToCrawler : BntCachedComponentAction<Defender>
    {
        public override BntResult Start()
        {
            GetCachedComponent().ResolvePathToCrawler();
           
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
