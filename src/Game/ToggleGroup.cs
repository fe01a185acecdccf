using UnityEngine;

namespace Game {
    /// <summary>Tabs: of its toggles, only the one at the selected index is on.</summary>
    public class ToggleGroup : MonoBehaviour {
        [SerializeField] private GameObject[] toggles;

        public void Select(int index) {
            Assertion.Assert(index >= 0 && index < toggles.Length);
            for (int i = 0; i < toggles.Length; i++) {
                toggles[i].SetActive(i == index);
            }
        }
    }
}
