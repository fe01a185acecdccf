using UnityEngine;

namespace Game {
    //////////////////////////////////////////////////////////////////////////
    // Frequent Notifications
    //////////////////////////////////////////////////////////////////////////
    /**
    @brief PlayMaker action that posts a frequent notification when entered
    */
    [HutongGames.PlayMaker.ActionCategory("Game.Notification")]
    public class PostFrequentNotification : HutongGames.PlayMaker.FsmStateAction {
        /**
        @brief The notification to post

        Post one of the FrequentNotifications constants
        */
        public HutongGames.PlayMaker.FsmString notificationToPost;

        #region Overrides
        ////////////////////////////////////////
        // FsmStateAction Methods
        ////////////////////////////////////////
        public override void OnEnter() {
            // An unset or empty id fails here rather than posting a notification nobody can
            // handle.
            Assertion.AssertNotEmpty(
                this.notificationToPost.Value);

            // Posting happens once per state entry, since OnEnter is not called again while the
            // state stays active.
            FrequentNotifications.Post(this.notificationToPost.Value);

            // Finish right away so the state can move on; this action has no ongoing work.
            this.Finish();
        }

        #endregion
    }
}
