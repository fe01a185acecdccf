using UnityEngine;

namespace Game {
    /// <summary>A unit upgrade's name (its id) and description, for the upgrade hover info.</summary>
    [System.Serializable]
    public class GenericUnitUpgradeData {
        [SerializeField]
        private string id;

        [SerializeField]
        private string description;

        public string Id {
            get { return id; }
        }

        public string Description {
            get { return description; }
        }
    }
}
