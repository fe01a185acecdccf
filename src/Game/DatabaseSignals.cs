using strange.extensions.signal.impl;

namespace Game {
    /// <summary>Dispatched once when the context launches.</summary>
    public class StartSignal : Signal { }

    /// <summary>Asks for the database schema to be created or upgraded.</summary>
    public class UpgradeDatabaseSignal : Signal { }

    /// <summary>Fills the wrapper with the highest unlocked level.</summary>
    public class GetMaxLevelSignal : Signal<ResultWrapper<int>> { }

    /// <summary>Stores a new highest unlocked level.</summary>
    public class SaveMaxLevelSignal : Signal<int> { }

    /// <summary>Tells listeners the highest unlocked level.</summary>
    public class BroadcastMaxLevelSignal : Signal<int> { }

    /// <summary>Stores the star count of a level by its id.</summary>
    public class SaveLevelPerformanceSignal : Signal<string, int> { }

    /// <summary>Fills the manager's map with the stored performances.</summary>
    public class LoadLevelPerformanceSignal : Signal<LevelPerformanceManager> { }

    /// <summary>Records one soft currency change.</summary>
    public class AddSoftCurrencyLogSignal : Signal<SoftCurrencyLogData> { }

    /// <summary>Fills the wrapper with the stored soft currency balance.</summary>
    public class LoadSoftCurrencySignal : Signal<ResultWrapper<int>> { }

    /// <summary>Stores the soft currency balance.</summary>
    public class SaveSoftCurrencySignal : Signal<int> { }
}
