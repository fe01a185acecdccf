using UnityEngine;
using System.Collections.Generic;

using Common.Query;

using Game;

using strange.extensions.context.api;
using strange.extensions.mediation.impl;

//MonoView attacht to a MonoBehaviour
public class LevelPerformanceManager : View {

    [Inject]
    // Signal for database save
    public SaveLevelPerformanceSignal saveLevelPerformance { get; set;}

    // LevelName, maxStarCount;
    // quick query
    private Dictionary<string, int> levelPerformanceMap;

    private void Awake() {
        // Place code within Awake() instead of the constructor.
        // Constructors are called when the context is created. Some things aren't in place until Awake()
        
        levelPerformanceMap = new Dictionary<string, int>();

        RegisterQueryResolvers();
    }

    private void OnDestroy () {
        ClearQueryResolvers();
    }

    // functions for register quieries to the notification system
    private void RegisterQueryResolvers() {
        // The resolver answers "GetLevelPerformance" queries for a level name with its best star
        // count, or 0 if none is recorded.
        QuerySystem.RegisterResolver("GetLevelPerformance", delegate(IQueryRequest request, IMutableQueryResult result) {
            // default queryResolver function has first parameter from request and second parameter to store the requested value.

            string levelName = request.GetParameter<string>("LevelName");
            result.Set(GetPerformance(levelName));                
        }
        );
    }

    private void ClearQueryResolvers() {
        QuerySystem.RemoveResolver("GetLevelPerformance");
    }

    // functions to store to map
    public void SetPerformance (string levelId, int numStars, bool saveAsPersistent = true) {

        // return if performance count is already greater or equal to numStars
        if (this.levelPerformanceMap.ContainsKey(levelId) && this.levelPerformanceMap[levelId] >= numStars) {
            // Only improvements are stored. For example, if 3 stars are recorded, a later 2
            // changes nothing and dispatches no save.
            return;
        }

        // save local
        this.levelPerformanceMap[levelId] = numStars;

        // Dispatch signal whether to save it to DB or not
        if (saveAsPersistent) {
            // Passing false updates the in-memory map without a save, for example when filling it
            // from stored data.
            this.saveLevelPerformance.Dispatch(levelId, numStars);
        }
    }

    public int GetPerformance (string levelId) {
        if (levelPerformanceMap.ContainsKey(levelId)) {
            return levelPerformanceMap[levelId];
        }
        return 0;
    }


}
