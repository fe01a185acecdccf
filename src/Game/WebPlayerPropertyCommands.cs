using strange.extensions.command.impl;

namespace Game {
    /// <summary>Reads a property from the in-memory entries.</summary>
    public class WebGetPlayerPropertyCommand : Command {
        [Inject] public string key { get; set; }
        [Inject] public ResultWrapper<string> result { get; set; }
        [Inject] public IPlayerProfilePropertyEntries entries { get; set; }

        public override void Execute() {
            result.Value = entries.GetValue(key);
        }
    }

    /// <summary>Reads an int property from the in-memory entries.</summary>
    public class WebGetIntPlayerPropertyCommand : Command {
        [Inject] public string key { get; set; }
        [Inject] public ResultWrapper<int> result { get; set; }
        [Inject] public IPlayerProfilePropertyEntries entries { get; set; }

        public override void Execute() {
            result.Value = int.Parse(entries.GetValue(key));
        }
    }

    /// <summary>Writes an int property to the in-memory entries, then dispatches its key.</summary>
    public class WebSetIntPlayerPropertyCommand : Command {
        [Inject] public string key { get; set; }
        [Inject] public int value { get; set; }
        [Inject] public IPlayerProfilePropertyEntries entries { get; set; }
        [Inject] public PlayerPropertyUpdatedSignal playerPropertyUpdated { get; set; }

        public override void Execute() {
            entries.SetValue(key, value.ToString());
            playerPropertyUpdated.Dispatch(key);
        }
    }

    /// <summary>Adds one to an int property in the in-memory entries, then dispatches its key.</summary>
    public class WebIncrementPlayerPropertyCommand : Command {
        [Inject] public string key { get; set; }
        [Inject] public IPlayerProfilePropertyEntries entries { get; set; }
        [Inject] public PlayerPropertyUpdatedSignal playerPropertyUpdated { get; set; }

        public override void Execute() {
            entries.SetValue(key, (int.Parse(entries.GetValue(key)) + 1).ToString());
            playerPropertyUpdated.Dispatch(key);
        }
    }

    /// <summary>Stores the new max level in the MaxLevel property and broadcasts it.</summary>
    public class WebSaveMaxLevelCommand : Command {
        [Inject] public int maxLevel { get; set; }
        [Inject] public SetIntPlayerPropertySignal setIntProperty { get; set; }
        [Inject] public BroadcastMaxLevelSignal broadcast { get; set; }

        public override void Execute() {
            setIntProperty.Dispatch(PlayerProfileProperty.MAX_LEVEL, maxLevel);
            broadcast.Dispatch(maxLevel);
        }
    }

    /// <summary>Reads the soft currency balance from the NumShards property.</summary>
    public class WebLoadSoftCurrencyCommand : Command {
        [Inject] public ResultWrapper<int> result { get; set; }
        [Inject] public IPlayerProfilePropertyEntries entries { get; set; }

        public override void Execute() {
            result.Value = int.Parse(entries.GetValue(PlayerProfileProperty.NUM_SHARDS));
        }
    }
}
