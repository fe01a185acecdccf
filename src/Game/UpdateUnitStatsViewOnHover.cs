/*
 * Registers a hover routine on the sibling HoverProcessor that redraws the linked UnitStatsView.
 */
using UnityEngine;

namespace Game
{
    [RequireComponent(typeof(HoverProcessor))]
    public class UpdateUnitStatsViewOnHover : MonoBehaviour
    {
        [SerializeField]
        private UnitStatsView view;

        private void Awake()
        {
            Assertion.AssertNotNull(view);

            HoverProcessor hover = GetComponent<HoverProcessor>();
            hover.AddHoverRoutine(() =>
            {
                // This overload takes no arguments, so the view keeps the unit and level it
                // already holds.
                view.UpdateView();
            });
        }
    }
}
