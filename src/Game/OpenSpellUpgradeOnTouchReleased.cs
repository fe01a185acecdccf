/*
 * Wires a touch-release handler that posts an OpenSpellUpgradePanel notification carrying the
 * configured spell id and shop item controller, so a listening panel can open for that spell.
 */
using UnityEngine;

namespace Game
{
    [RequireComponent(typeof(BoundedTouchProcessor))]
    public class OpenSpellUpgradeOnTouchReleased : MonoBehaviour
    {
        [SerializeField]
        private string spellId;
        [SerializeField]
        private ShopItemController shopItemController;
        
        private void Awake()
        {
            // Both serialized references are checked once here; OpenSpellUpgrade itself adds them
            // to the notification without further checks.
            Assertion.AssertNotEmpty(this.spellId);
            Assertion.AssertNotNull(this.shopItemController);
            
            // Add an action on touch release.
            BoundedTouchProcessor touchProcessor = this.GetComponent<BoundedTouchProcessor>();
            Assertion.AssertNotNull(touchProcessor);
            // spellId and shopItemController are read at release time, not at Awake.
            touchProcessor.AddTouchReleasedInsideAction(OpenSpellUpgrade);
        }

        /// <summary>
        /// Public, so it can be called directly as well as through the touch processor; each call
        /// builds and posts a new notification instance.
        /// </summary>
        public void OpenSpellUpgrade()
            {
                // Build the notification.
                Common.Notification.NotificationInstance notifInstance =
					Common.Notification.NotificationSystem.GetInstance().
						Start("OpenSpellUpgradePanel");
                notifInstance.AddParameter("Spell", this.spellId);
				notifInstance.AddParameter("ShopItemController", this.shopItemController);
                
                // Post the notification.
                Common.Notification.NotificationSystem.GetInstance().Post(notifInstance);
            }
    }
}
