/*
 * Serializable inspector data for one unit attribute: its id, display name, icon sprite id and
 * description, each exposed as a read-only property.
 */
using System;
using UnityEngine;

namespace Game
{
    [Serializable]
    public class UnitAttributeData
    {
        [SerializeField] private string id;
        [SerializeField] private string displayName;
        [SerializeField] private string iconSpriteId;
        [SerializeField] private string description;

        public string Id
        {
            get { return id; }
        }

        public string DisplayName
        {
            get { return displayName; }
        }

        public string IconSpriteId
        {
            get { return iconSpriteId; }
        }

        public string Description
        {
            get { return description; }
        }
    }
}
