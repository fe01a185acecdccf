/*
 * Tracks the selected unit id and level, and moves its own object to each newly selected position.
 * Init resets the selection to the inspector defaults. Select moves the object while keeping its
 * z, records the new selection and activates the object.
 */
using UnityEngine;

namespace Game
{
    /**
     * Sits behind the currently-selected unit, and changes position when new units are selected.
     */
    public class UnitDetailsSelectorHighlight : MonoBehaviour
    {
        private Transform cachedTransform;

        [SerializeField] private string selectedUnitId;
        /// <summary>
        /// Not serialized, so it stays 0 until Init or Select sets it.
        /// </summary>
        private int selectedLevel;

        [SerializeField] private string defaultSelectedUnitId = "SilverKnight";
        [SerializeField] private int defaultSelectedLevel = 1;

        private void Awake()
        {
            Assertion.AssertNotEmpty(defaultSelectedUnitId);
            Assertion.Assert(defaultSelectedLevel > 0);
        }

        /// <summary>
        /// Both defaults are asserted again here because Init may run on an object whose Awake has
        /// not run yet.
        /// </summary>
        public void Init()
        {
            Assertion.AssertNotEmpty(defaultSelectedUnitId);
            Assertion.Assert(defaultSelectedLevel > 0);

            selectedUnitId = defaultSelectedUnitId;
            selectedLevel = defaultSelectedLevel;
            cachedTransform = transform;
        }

        public void Select(string unitId, int level, Vector3 newPosition)
        {
            if (cachedTransform == null) // Select may be called before Init().
            {
                cachedTransform = transform;
            }
            // Keeping the current z preserves the depth that puts the highlight behind the unit.
            // For example, selecting at (3, 4, 0) with the highlight at z 5 moves it to (3, 4, 5).
            newPosition.z = cachedTransform.position.z;
            cachedTransform.position = newPosition;
            selectedUnitId = unitId;
            selectedLevel = level;
            gameObject.SetActive(true);
        }

        public string SelectedUnitId
        {
            get { return selectedUnitId; }
        }

        public int SelectedLevel
        {
            get { return selectedLevel; }
        }
    }
}
