using UnityEngine;

namespace Game {
    /// <summary>A bar whose fill is scaled along x to a ratio from 0 (empty) to 1 (full).</summary>
    public class RatioBar : MonoBehaviour {
        [SerializeField]
        private Transform fill;

        public void UpdateRatio(float ratio) {
            Vector3 scale = fill.localScale;
            scale.x = Mathf.Clamp01(ratio);
            fill.localScale = scale;
        }

        public void Show() {
            gameObject.SetActive(true);
        }

        public void Hide() {
            gameObject.SetActive(false);
        }
    }
}
