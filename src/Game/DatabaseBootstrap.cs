using UnityEngine;
using strange.extensions.context.impl;

namespace Game {
    /// <summary>The context view: holds the profile entries and creates the database context.</summary>
    public class DatabaseBootstrap : MonoBehaviour {
        [SerializeField]
        private PlayerProfilePropertyEntries entries;

        private SignalContext context;

        private void Awake() {
            Assertion.AssertNotNull(entries);
            context = new WebDatabaseContext(this);
        }

        public IPlayerProfilePropertyEntries Entries { get { return entries; } }
    }
}
