/*
 * Action node that posts the named notification once when it starts, after asserting the name is
 * not empty, then reports success at once; its update callbacks only report success.
 */
using BananaTree;
using Common.Notification;
using UnityEngine;

namespace Game {
    [ActionGroup("Game.Notification")]
    public class PostNotification : BntAction {
        public BntString NotificationToPost { get; set; }

        public override BntResult Start() {
            Assertion.AssertNotEmpty(this.NotificationToPost.Value);
            NotificationSystem.GetInstance().Post(this.NotificationToPost.Value);
            return BntResult.SUCCESS;
        }

        public override BntResult Update() {
            return BntResult.SUCCESS;
        }

        public override BntResult FixedUpdate() {
            return BntResult.SUCCESS;
        }
    }
}
