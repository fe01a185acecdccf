/*
 * Switches configured GameObjects on or off when the sibling BoundedTouchProcessor raises touch
 * events. Awake maps four touch events onto calls to SetActive, each tagged with an event kind.
 * SetActive applies every serialized item whose kind matches.
 */
using System;
using UnityEngine;

[RequireComponent (typeof(BoundedTouchProcessor))]
public class SetActiveOnBoundedTouchEvent : MonoBehaviour {

    [SerializeField] private SetActiveItem[] items;

    /*
     * Inner classes
     */
    [Serializable]
    public class SetActiveItem {

        /// <summary>
        /// Only the four kinds subscribed in Awake can ever match.
        /// </summary>
        [SerializeField] private Game.BoundedTouchEvent touchEvent;
        [SerializeField] private bool active;
        [SerializeField] private GameObject target;

        public Game.BoundedTouchEvent TouchEvent { get { return touchEvent; } }
        public bool Active { get { return active; } }
        public GameObject Target { get { return target; } }
    }

    /*
     * Initialisation methods
     */
    private void Awake () {

        BoundedTouchProcessor tapper = GetComponent<BoundedTouchProcessor>();
        Assertion.AssertNotNull (tapper);

        tapper.AddTouchedInsideAction (() => {
            SetActive(Game.BoundedTouchEvent.TOUCHED_INSIDE);
        });

        tapper.AddTouchMovedOutsideAction (() => {
            SetActive(Game.BoundedTouchEvent.TOUCHED_MOVED_OUTSIDE);
        });

        tapper.AddTouchReleasedInsideAction (() => {
            SetActive(Game.BoundedTouchEvent.TOUCH_RELEASED_INSIDE);
        });

        tapper.AddTouchReleasedOutsideAction (() => {
            SetActive(Game.BoundedTouchEvent.TOUCH_RELEASED_OUTSIDE);
        });
    }

    /// <summary>
    /// Scans all items for each event. If several items match and target the same object, the last
    /// one in the array decides its state.
    /// </summary>
    private void SetActive(Game.BoundedTouchEvent touchEvent) {
        for (int i = 0; i < items.Length; i++) {
            SetActiveItem item = items[i];
            if (item.TouchEvent == touchEvent) {
                item.Target.SetActive(item.Active);
            }
        }
    }
}
