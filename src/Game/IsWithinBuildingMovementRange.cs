/*
 * Behaviour-tree condition that tests whether the defender stands within its building's movement
 * range, re-evaluated on Start, Update and FixedUpdate alike.
 */
using BananaTree;

namespace Game
{
    [ActionGroup("Game.Defender")]
    public class IsWithinBuildingMovementRange : BntCachedComponentAction<Defender>
    {
        public override BntResult Start()
        {
            return Evaluate();
        }

        public override BntResult Update()
        {
            return Evaluate();
        }

        public override BntResult FixedUpdate()
        {
            return Evaluate();
        }

        private BntResult Evaluate()
        {
            return GetCachedComponent().IsDefenderWithinBuildingMovementRange() ? BntResult.SUCCESS : BntResult.FAILED;
        }
    }
}
