/*
 * Answers the "GetAvailableEmptySlotPosition" query with the world position of the first slot in
 * the serialized array whose Activated flag is set. The resolver is registered in Awake and
 * removed in OnDestroy, so after destruction this component no longer answers the query.
 */
using Common;
using Common.Query;
using UnityEngine;

namespace Game {
    /// <summary>
    ///     A component for resolving the location of an activated empty slot.
    /// </summary>
    public class EmptySlotSet : MonoBehaviour {
        [SerializeField] private EmptySlot[] slots;

        void Awake() {
            Assertion.Assert(slots.Length > 0);
            RegisterResolvers();
        }

        private void RegisterResolvers() {
            QuerySystem.RegisterResolver(
                "GetAvailableEmptySlotPosition",
                delegate(IQueryRequest request, IMutableQueryResult result) {
                    result.Set(GetActivatedSlotPosition());
                }
            );
        }

        void OnDestroy() {
            QuerySystem.RemoveResolver("GetAvailableEmptySlotPosition");
        }

        private Vector3 GetActivatedSlotPosition() {
            for (int i = 0; i < slots.Length; i++) {
                Assertion.AssertNotNull(slots[i]);

                if (slots[i].Activated) {
                    return slots[i].transform.position;
                }
            }

            // Reached when no slot is activated. If execution continues past the assertion, the
            // zero vector is returned as the position.
            Assertion.Assert(false, "There are no more activated slots.");
            return VectorUtils.ZERO;
        }
    }
}
