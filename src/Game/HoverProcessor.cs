/*
 * Turns input calls from the required TouchInputProcessor into hover and unhover events for a set
 * of colliders. Awake registers ProcessInput and FocusLostProcess with the processor. Each input
 * call projects the mouse through the processor's reference camera and tests the point against the
 * colliders' 2D bounds. Subscribers fire only when the inside flag changes, and losing focus while
 * inside fires unhover.
 */
using UnityEngine;

using Common;

namespace Game
{
    [RequireComponent(typeof(TouchInputProcessor))]
    public class HoverProcessor : MonoBehaviour
    {
        [SerializeField]
        private Collider[] bounds;

        private TouchInputProcessor processor;

        /// <summary>
        /// Edge-detector state: routines fire only when this flips, not on every input call.
        /// </summary>
        private bool inside;
        private event System.Action onHoverRoutines;
        private event System.Action onUnhoverRoutines;

        private void Awake()
        {
            Assertion.Assert(bounds.Length > 0);

            inside = false;

            processor = GetComponent<TouchInputProcessor>();
            processor.SetTouchInputDelegate(ProcessInput);
            processor.SetFocusLostProcess(FocusLostProcess);
        }

        public void AddHoverRoutine(System.Action routine)
        {
            onHoverRoutines += routine;
        }

        public void AddUnhoverRoutine(System.Action routine)
        {
            onUnhoverRoutines += routine;
        }

        /// <summary>
        /// An event with no subscribers is null, so it is skipped.
        /// </summary>
        private static void InvokeRoutine(System.Action routine)
        {
            if (null != routine)
            {
                routine();
            }
        }

        private void ProcessInput()
        {
            bool isPointerInside = IsPointerInsideACollider();

            if (inside)
            {
                if (!isPointerInside)
                {
                    inside = false;
                    InvokeRoutine(onUnhoverRoutines);
                }
            }
            else if (isPointerInside)
            {
                inside = true;
                InvokeRoutine(onHoverRoutines);
            }
        }

        private void FocusLostProcess()
        {
            if (inside)
            {
                inside = false;
                InvokeRoutine(onUnhoverRoutines);
            }
        }

        private bool IsPointerInsideACollider()
        {
            Vector3 mousePosition = processor.ReferenceCamera.ScreenToWorldPoint(UnityEngine.Input.mousePosition);

            for (int i = 0; i < bounds.Length; ++i)
            {
                // A point in any one collider counts as inside, and the loop stops at the first
                // match.
                if (bounds[i].bounds.Contains2D(mousePosition))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
