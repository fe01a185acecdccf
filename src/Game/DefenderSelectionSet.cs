/*
 * Groups the unit-details selectors that belong to one building with a sprite for the whole group,
 * so they lock and unlock together. Locking tints the sprite black and locks each selector;
 * unlocking tints it white and unlocks each. The building id, sprite and selectors are all set in
 * the inspector.
 */
using System;
using UnityEngine;
using Game;
using Common.Notification;

namespace Game
{
    [Serializable]
    public class DefenderSelectionSet
    {
        [SerializeField] private string buildingId;
        [SerializeField] private tk2dBaseSprite unitSprite;
        [SerializeField] private UnitDetailsSelector[] selectors;

        public void Lock()
        {
            // Darken overall sprite.
            unitSprite.color = Common.ColorUtils.BLACK;

            for (int i = 0; i < selectors.Length; ++i)
            {
                selectors[i].Lock();
            }
        }

        public void Unlock()
        {
            // Fully brighten overall sprite.
            unitSprite.color = Common.ColorUtils.WHITE;

            for (int i = 0; i < selectors.Length; ++i)
            {
                selectors[i].Unlock();
            }
        }

        public string BuildingId
        {
            get { return buildingId; }
        }

        public int SelectorCount
        {
            get { return selectors.Length; }
        }

        /// <summary>
        /// The index is not range checked; valid indices run from 0 to SelectorCount - 1, and
        /// anything else throws from the array access.
        /// </summary>
        public UnitDetailsSelector GetSelectorAt(int index)
        {
            return selectors[index];
        }
    }
}
