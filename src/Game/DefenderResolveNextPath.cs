/*
 * Behaviour-tree action that advances the defender to its next path point and writes that point's
 * world position into the bound Result variable, where later nodes can read it as a movement goal;
 * it always succeeds.
 */
using BananaTree;

namespace Game
{
    [ActionGroup("Game.Defender")]
    public class DefenderResolveNextPath : BntCachedComponentAction<Defender>
    {
        [UseVariable]
        public BntVector3 Result { get; set; }

        public override BntResult Start()
        {
            Defender defender = GetCachedComponent();
            defender.ResolveNextPath();

            Result.Value = defender.GetCurrentPathWorldPosition();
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
