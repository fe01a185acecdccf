/*
 * Holds the current level of each of three spells and answers level and per-level property lookups
 * from XML item data. Awake loads the XML asset into an item pool, sets Heal, Chill and Fireblast
 * to level 1, registers three query resolvers and subscribes to notifications. OnDestroy removes
 * the resolvers and the subscription. A LevelUpSpell notification can only raise a spell's stored
 * level. GetIntProperty and GetFloatProperty read properties at the stored level, while the
 * property resolvers read at a level the caller passes.
 */
using Common.Notification;
using Common.Query;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class NonConsumablePowerUpDataManager : MonoBehaviour, NotificationHandler
    {
        [SerializeField]
        private TextAsset xmlFile;

        private NonConsumableItemDataPool itemDataPool;
        /// <summary>
        /// Maps a spell name to its current level. Keys are set only in Awake and UpgradeSpell only
        /// overwrites existing ones, so any other name fails lookups.
        /// </summary>
        private Dictionary<string, int> powerUpLevelMap;

        private void Awake()
        {
            Assertion.AssertNotNull(xmlFile);

            itemDataPool = new NonConsumableItemDataPool(xmlFile);

            powerUpLevelMap = new Dictionary<string, int>();
            powerUpLevelMap["Heal"] = 1;
            powerUpLevelMap["Chill"] = 1;
            powerUpLevelMap["Fireblast"] = 1;

            // Resolvers are registered after both the pool and the map exist, because their
            // delegates read these fields.
            RegisterQueryResolvers();

            NotificationSystem.GetInstance().AddHandler(this);
        }

        private void RegisterQueryResolvers()
        {
            QuerySystem.RegisterResolver("GetCurrentSpellLevel", delegate(IQueryRequest request, IMutableQueryResult result)
            {
                string powerUpName = request.GetParameter<string>("PowerUpName");
                // The indexer throws KeyNotFoundException for any name outside the three spells
                // set in Awake.
                result.Set(powerUpLevelMap[powerUpName]);
            });

            QuerySystem.RegisterResolver("GetSpellIntProperty", delegate(IQueryRequest request, IMutableQueryResult result)
            {
                string powerUpName = request.GetParameter<string>("PowerUpName");
                string paramName = request.GetParameter<string>("PropertyKey");
                // The level comes from the request rather than from powerUpLevelMap, so callers
                // can read a level other than the current one.
                int levelNumber = request.GetParameter<int>("LevelNumber");

                int propertyValue = itemDataPool.GetItemData(powerUpName).GetPropertyAsInt(levelNumber, paramName);
                result.Set(propertyValue);
            });

            QuerySystem.RegisterResolver("GetSpellFloatProperty", delegate(IQueryRequest request, IMutableQueryResult result)
            {
                string powerUpName = request.GetParameter<string>("PowerUpName");
                string paramName = request.GetParameter<string>("PropertyKey");
                int levelNumber = request.GetParameter<int>("LevelNumber");

                float propertyValue = itemDataPool.GetItemData(powerUpName).GetPropertyAsFloat(levelNumber, paramName);
                result.Set(propertyValue);
            });
        }

        private void OnDestroy()
        {
            RemoveQueryResolvers();

            NotificationSystem.GetInstance().RemoveHandler(this);
        }

        /// <summary>
        /// These keys must match the ones used in RegisterQueryResolvers exactly, or the resolvers
        /// stay registered.
        /// </summary>
        private void RemoveQueryResolvers()
        {
            QuerySystem.RemoveResolver("GetCurrentSpellLevel");
            QuerySystem.RemoveResolver("GetSpellIntProperty");
            QuerySystem.RemoveResolver("GetSpellFloatProperty");
        }

        public string GetNotificationHandlerId()
        {
            return "NonConsumablePowerUpDataManager";
        }

        public void HandleNotification(Notification notification)
        {
            switch (notification.GetId())
            {
                case "LevelUpSpell":
                    UpgradeSpell(notification);
                    break;
            }
        }

        private void UpgradeSpell(Notification notification)
        {
            string spellName = notification.GetParameter<string>("Spell");
            // The level arrives as a string and is parsed here; non-numeric text makes int.Parse
            // throw.
            int level = int.Parse(notification.GetParameter<string>("Level"));

            Assertion.Assert(powerUpLevelMap.ContainsKey(spellName));

            // Levels only go up. With Heal at 2, a Level of 3 stores 3, while a Level of 1 leaves
            // it at 2.
            if (level > powerUpLevelMap[spellName])
            {
                powerUpLevelMap[spellName] = level;
            }
        }

        public int GetIntProperty(string powerUpName, string propertyKey)
        {
            Assertion.Assert(powerUpLevelMap.ContainsKey(powerUpName));
            // Uses the stored current level, so results change after a LevelUpSpell notification.
            int levelNumber = powerUpLevelMap[powerUpName];
            return itemDataPool.GetItemData(powerUpName).GetPropertyAsInt(levelNumber, propertyKey);
        }

        public float GetFloatProperty(string powerUpName, string propertyKey)
        {
            Assertion.Assert(powerUpLevelMap.ContainsKey(powerUpName));
            int levelNumber = powerUpLevelMap[powerUpName];
            return itemDataPool.GetItemData(powerUpName).GetPropertyAsFloat(levelNumber, propertyKey);
        }
    }
}
