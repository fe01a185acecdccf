/*
 * Behaviour-tree action that moves the cached PathCrawler on to the next tile of its current path.
 * It does its work once, in Start: it succeeds after advancing, or fails when the path has no
 * tiles left. Update and FixedUpdate only report success.
 */
using BananaTree;
using UnityEngine;

namespace Game {
    /**
    @brief Action that determine the next path
    */
    [BananaTree.ActionGroup("Game.Path")]
    public class DetermineNextPath : BntCachedComponentAction<PathCrawler> {
        ////////////////////////////////////////
        // Ctor
        ////////////////////////////////////////
        public DetermineNextPath() {
        }

        #region Overrides
        ////////////////////////////////////////
        // BntAction
        ////////////////////////////////////////
        public override BntResult Start() {
            PathCrawler pathCrawler = GetCachedComponent();
            // The check comes first so that DetermineNextPath is only called while tiles remain.
            // When the path is used up, the crawler's current target stays as it was.
            if (pathCrawler.HasMorePaths()) {
                pathCrawler.DetermineNextPath();
                return BntResult.SUCCESS;
            }
            // FAILED marks the end of the path to the tree, so a branch can stop moving the
            // crawler.
            return BntResult.FAILED;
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
