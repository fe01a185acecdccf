/*
 * Turns a touch released inside the object's bounds into a "ButtonClicked" notification followed
 * by a "ShowUnitDetails" notification that carries the unit id, the level and the world position.
 * A locked flag stops both the touch response and direct ShowDetails calls. Lock and Unlock also
 * show or hide the optional lock sprite. The crawler and defender controllers find selectors by
 * UnitId and Level and lock or unlock them.
 */
using UnityEngine;

using Common.Notification;

namespace Game
{
    /**
     * In defense camp's unit details selection page, this selector can be clicked to make a details popup
     * appear with details about the selected unit.
     */
    [RequireComponent(typeof(BoundedTouchProcessor))]
    public class UnitDetailsSelector : MonoBehaviour
    {
        [SerializeField] private string unitId;
        /* Optional: a sprite that darkens this selector if it is locked (only appears if the value
         * is non-null). */
        [SerializeField] private tk2dBaseSprite lockSprite;
        /// <summary>
        /// Starts false, so a selector stays usable until something calls Lock.
        /// </summary>
        private bool locked;
        /// <summary>
        /// Awake asserts that the level is positive.
        /// </summary>
        [SerializeField] private int level = 1;

        private void Awake()
        {
            Assertion.AssertNotEmpty(unitId);
            Assertion.Assert(level > 0);
            BoundedTouchProcessor touchProcessor = GetComponent<BoundedTouchProcessor>();
            Assertion.AssertNotNull(touchProcessor);
            // The locked check is repeated here so that a locked selector does not post
            // "ButtonClicked" either; ShowDetails alone would only stop the second notification.
            touchProcessor.AddTouchReleasedInsideAction(() =>
            {
                if (locked)
                {
                    return;
                }
                NotificationSystem.GetInstance().Post("ButtonClicked");
                ShowDetails();
            });
        }

        public void ShowDetails()
        {
            if (locked)
            {
                return;
            }

            // Start creates the instance so that parameters can be added before Post sends it.
            NotificationInstance notification = NotificationSystem.GetInstance().Start("ShowUnitDetails");
            notification.AddParameter("UnitId", unitId);
            notification.AddParameter("LevelNumber", level);
            notification.AddParameter("Position", transform.position);
            NotificationSystem.GetInstance().Post(notification);
        }

        public void Lock()
        {
            locked = true;
            if (lockSprite != null)
            {
                lockSprite.gameObject.SetActive(true);
            }
        }

        public void Unlock()
        {
            locked = false;
            if (lockSprite != null)
            {
                lockSprite.gameObject.SetActive(false);
            }
        }

        public string UnitId
        {
            get { return unitId; }
        }

        public int Level
        {
            get { return level; }
        }

        public bool IsLocked()
        {
            return locked;
        }
    }
}
