/*
 * Serializable per-unit display settings: the unit id they apply to, the sprite for the selected
 * background, whether to show a shadow, and the shadow sprite, all exposed as read-only
 * properties.
 */
using System;
using UnityEngine;
using Game;

namespace Game
{
    [Serializable]
    public class UnitDetailsViewData
    {
        [SerializeField] private string unitId;
        [SerializeField] private string selectedBackgroundSprite;
        [SerializeField] private bool showShadow;
        [SerializeField] private string shadowSprite;

        public string UnitId
        {
            get { return unitId; }
        }

        public string SelectedBackgroundSprite
        {
            get { return selectedBackgroundSprite; }
        }

        public bool ShowShadow
        {
            get { return showShadow; }
        }

        public string ShadowSprite
        {
            get { return shadowSprite; }
        }
    }
}
