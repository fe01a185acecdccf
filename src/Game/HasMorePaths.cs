/*
 * Behaviour-tree condition that reports SUCCESS while the cached PathCrawler's path still has
 * tiles, and FAILED once it has none. The check runs again in Start, Update and FixedUpdate, so
 * the result changes as DetermineNextPath uses up the tiles.
 */
using BananaTree;
using UnityEngine;

namespace Game {
    /**
    @brief Action that determines whether the path has more paths
    */
    [BananaTree.ActionGroup("Game.Path")]
    public class HasMorePaths : BntCachedComponentAction<PathCrawler> {
        ////////////////////////////////////////
        // Ctor
        ////////////////////////////////////////
        public HasMorePaths() {
        }

        #region Overrides
        ////////////////////////////////////////
        // BntAction
        ////////////////////////////////////////
        public override BntResult Start() {
            // Start, Update and FixedUpdate share one evaluation, so the action never stays stuck
            // in a running state.
            return Evaluate();
        }
        public override BntResult Update() {
            return Evaluate();
        }
        public override BntResult FixedUpdate() {
            return Evaluate();
        }
        #endregion
        #region Methods
        ////////////////////////////////////////
        // Private Methods
        ////////////////////////////////////////
        /**
        @brief Evaluates 
        */
        private BntResult Evaluate() {
            // Maps the crawler's HasMorePaths directly to SUCCESS or FAILED, without moving the
            // crawler.
            return GetCachedComponent().HasMorePaths() ?
                BntResult.SUCCESS :
                BntResult.FAILED;
        }
        #endregion
    }
}
