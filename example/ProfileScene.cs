/*
 * Sets up the profile part of a scene: a DatabaseBootstrap seeded with the starting key/value
 * entries, the managers that sit beside it, and two text views bound to the soft currency and the
 * max level. DEFAULTS is a flat array of alternating keys and values that Entries turns into
 * property objects, filling their fields by name.
 */
using Game;
using UnityEngine;

namespace Example {
    /// <summary>The boot scene's profile part: the database context view with its entries and the managers it serves.</summary>
    public static class ProfileScene {
        /// <summary>The profile's keys with the values a new player starts with.</summary>
        public static readonly string[] DEFAULTS = {
            PlayerProfileProperty.LAST_OPENED, "", PlayerProfileProperty.GAME_OPEN_COUNT, "0",
            PlayerProfileProperty.FREEZE_COUNT, "3", PlayerProfileProperty.FIREBOMB_COUNT, "3",
            PlayerProfileProperty.MAX_LEVEL, "1", PlayerProfileProperty.NUM_SHARDS, "0",
            PlayerProfileProperty.CLEARED_DATA_ON_RELEASE, "N"
        };

        public static void Build(SceneBuilder scene) {
            // Passes DEFAULTS straight in as the params array, so a new player starts with its
            // seven key/value pairs.
            SceneBuilder.Add<DatabaseBootstrap>(scene.Root("DatabaseBootstrap"), "entries", Entries(DEFAULTS));
            SceneBuilder.Add<SoftCurrencyManager>(scene.Root("SoftCurrencyManager"));
            SceneBuilder.Add<NotificationToSignalManager>(scene.Root("NotificationToSignalManager"));
            SceneBuilder.Add<ConsumablePowerUpPurchaseHandler>(scene.Root("ConsumablePowerUpPurchaseHandler"));
            SceneBuilder.Add<CrawlerDiscoveryManagerView>(scene.Root("CrawlerDiscoveryManager"));

            GameObject shards = scene.Root("SoftCurrency");
            SceneBuilder.Add<SoftCurrencyView>(shards, "label", SceneBuilder.Add<tk2dTextMesh>(shards));
            GameObject maxLevel = scene.Root("MaxLevel");
            SceneBuilder.Add<PlayerProfilePropertyView>(maxLevel, "key", PlayerProfileProperty.MAX_LEVEL,
                "textMesh", SceneBuilder.Add<tk2dTextMesh>(maxLevel));
        }

        public static PlayerProfilePropertyEntries Entries(params string[] pairs) {
            // Integer division pairs the strings: the 14 strings of DEFAULTS give 7 properties,
            // and an odd count drops the trailing unpaired key.
            PlayerProfileProperty[] properties = new PlayerProfileProperty[pairs.Length / 2];
            for (int i = 0; i < properties.Length; ++i) {
                properties[i] = new PlayerProfileProperty();
                // Pair i takes its key from index 2i and its value from 2i + 1; for i = 2 that is
                // FREEZE_COUNT with "3".
                EngineHost.SetField(properties[i], "key", pairs[2 * i]);
                EngineHost.SetField(properties[i], "value", pairs[2 * i + 1]);
            }
            PlayerProfilePropertyEntries entries = new PlayerProfilePropertyEntries();
            EngineHost.SetField(entries, "entries", properties);
            return entries;
        }
    }
}
