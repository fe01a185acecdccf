/*
 * Behaviour-tree action that writes the world position of the cached PathCrawler's current target
 * tile into the bound Result variable. It does so once, in Start, and reports success on every
 * call. It needs a target to exist already. StartCrawl and ResetCrawl set the target to null, so
 * DetermineNextPath must run before this action.
 */
using BananaTree;
using UnityEngine;

namespace Game {
    /**
    @brief Action that sets the specifed variable with the position of the path's 
        target 
    */
    [BananaTree.ActionGroup("Game.Path")]
    public class GetTargetPathPosition : BntCachedComponentAction<PathCrawler> {
        ////////////////////////////////////////
        // Ctor
        ////////////////////////////////////////
        public GetTargetPathPosition() {
        }

        ////////////////////////////////////////
        // Fields
        ////////////////////////////////////////
        [UseVariable]
        public BntVector3 Result { get; set; }

        #region Overrides
        ////////////////////////////////////////
        // BntAction
        ////////////////////////////////////////
        public override BntResult Start() {
            // Writing Result.Value stores the position in the tree variable that Result is bound
            // to.
            this.Result.Value = GetCachedComponent().GetTargetPathPosition();
            return BntResult.SUCCESS;
        }
        public override BntResult Update() {
            return BntResult.SUCCESS;
        }
        public override BntResult FixedUpdate() {
            return BntResult.SUCCESS;
        }

        #endregion
    }
}
