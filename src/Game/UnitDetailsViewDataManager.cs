/*
 * Holds inspector-filled tables of unit attribute data and per-unit view data, and lets other code
 * reach it through the query system. It registers itself as the "GetUnitDetailsViewDataManager"
 * resolver in Awake and removes that resolver in OnDestroy. Lookups go through the arrays in
 * order.
 */
namespace Game {
    public class UnitDetailsViewDataManager: UnityEngine.MonoBehaviour {

        [UnityEngine.SerializeField] private UnitAttributeData[] unitAttributeDataList;
        [UnityEngine.SerializeField] private UnitDetailsViewData[] unitDataList;

        private void Awake() {
            Assertion.Assert(unitAttributeDataList.Length > 0);
            Assertion.Assert(unitDataList.Length > 0);
            // The resolver answers every request with this instance, so any caller that completes
            // this query gets the live manager for as long as it exists.
            Common.Query.QuerySystem.RegisterResolver("GetUnitDetailsViewDataManager", (request, result) => result.Set(this));
        }

        private void OnDestroy() {
            Common.Query.QuerySystem.RemoveResolver("GetUnitDetailsViewDataManager");
        }

        public UnitAttributeData GetUnitAttributeData(string attributeId) {
            for (int i = 0; i < unitAttributeDataList.Length; i++) {
                // The first entry whose Id equals the argument wins, so a duplicate id later in
                // the array is never returned.
                if (unitAttributeDataList[i].Id.Equals(attributeId)) {
                    return unitAttributeDataList[i];
                }
            }

            // A missing id fails the assertion; if execution continues, the caller receives null.
            Assertion.Assert(false, "Can't find UnitAttributeData instance for " + attributeId);
            return null;
        }

        public UnitDetailsViewData GetUnitDetailsViewData(string unitId) {
            for (int i = 0; i < unitDataList.Length; i++) {
                if (unitDataList[i].UnitId.Equals(unitId)) {
                    return unitDataList[i];
                }
            }

            Assertion.Assert(false, "Can't find UnitDetailsViewData for unit " + unitId);
            return null;
        }
    }
}
