/*
 * Heals each living defender it is given by HealValue and requests a heal effect parented to that
 * defender's transform; dead defenders are skipped.
 */
using Common;
using Common.Notification;
using Game;
using UnityEngine;

namespace Game
{
    // Heals defenders by a specified value.
    public class HealProcessor : Processor<Defender>
    {
        /// <summary>
        /// Starts at 0, so a processor whose HealValue is never set heals by nothing.
        /// </summary>
        private int healValue;

        public int HealValue
        {
            get { return healValue; }
            set { healValue = value; }
        }

        public bool Process(Defender defender)
        {
            if (!defender.IsAlive())
            {
                return false;
            }

            // The effect is posted before Heal is called. Its position is zero and its parent is
            // the defender's transform.
            NotificationInstance effectNotification = NotificationSystem.GetInstance().Start("RequestHealEffect");
            effectNotification.AddParameter("Position", VectorUtils.ZERO);
            effectNotification.AddParameter("TransformParent", defender.SelfTransform);
            FrequentNotifications.Post(effectNotification);

            defender.Heal(healValue);

            // False lets processing continue, so every defender in the run is healed.
            return false;
        }
    }
}
