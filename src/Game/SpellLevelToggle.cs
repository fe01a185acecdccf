/*
 * Shows one spell-level pip by swapping its sprite between the UpgradeOn and UpgradeOff ids, and
 * starts switched off in Awake.
 */
using UnityEngine;

namespace Game
{
    public class SpellLevelToggle : MonoBehaviour
    {
        private const string ON_SPRITE_ID  = "UpgradeOn";
        private const string OFF_SPRITE_ID = "UpgradeOff";

        [SerializeField]
        private tk2dSprite sprite;
        
        private void Awake()
        {
            Assertion.AssertNotNull(this.sprite);

            this.Toggle(false);
        }
        
        public void Toggle(bool toggle)
        {
            // true selects UpgradeOn, false selects UpgradeOff.
            this.sprite.SetSprite(toggle ? ON_SPRITE_ID : OFF_SPRITE_ID);
        }
    }
}
