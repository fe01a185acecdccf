/*
 * Lights three level toggles according to which of three shop item ids matches a given id.
 */
using UnityEngine;

namespace Game
{
    public class SpellLevelView : MonoBehaviour
    {
        private const int EXPECTED_ITEM_COUNT = 3;

        [SerializeField]
        private SpellLevelToggle[] toggles;
        
        [SerializeField]
        private string[] spellLevelShopIds;
        
        private void Awake()
        {
            Assertion.Assert(this.toggles.Length          == EXPECTED_ITEM_COUNT);
            Assertion.Assert(this.spellLevelShopIds.Length == EXPECTED_ITEM_COUNT);
        }

        public void UpdateView(string lastUnlockedSpellShopItemId)
        {
            // Once set at the matching slot it stays set, turning that slot and every later one
            // off: ids a, b, c with input b leave only a on, and no match leaves all on.
            bool isPastSlot = false;

            for (int i = 0; i < EXPECTED_ITEM_COUNT; i += 1)
            {
                if (this.spellLevelShopIds[i].Equals(lastUnlockedSpellShopItemId))
                {
                    isPastSlot = true;
                }

                this.toggles[i].Toggle(!isPastSlot);
            }
        }
    }
}
