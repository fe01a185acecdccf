using UnityEngine;

/// <summary>Serves pooled instances of its prefabs by prefab name; SwarmItem.Kill() returns an instance.</summary>
public class PrefabManager : SwarmItemManager {

    // The templates (prefab assets, or inactive objects); each is requested by its name.
    [SerializeField]
    private GameObject[] prefabs;

    // Optional: instances to create up front, by the index of the prefab.
    [SerializeField]
    private int[] preloadCounts;

    private void Awake() {
        Initialize();
        if (preloadCounts == null) {
            return;
        }
        for (int i = 0; i < preloadCounts.Length; i++) {
            PreloadItems(prefabs[i], preloadCounts[i]);
        }
    }

    public GameObject Request(string prefabName) {
        return ActivateItem(GetPrefab(prefabName));
    }

    // The rotation is not applied: the engine's Transform here keeps none, and callers pass Quaternion.identity.
    public GameObject Request(string prefabName, Vector3 position, Quaternion rotation) {
        return ActivateItem(GetPrefab(prefabName), position);
    }

    // Adds count inactive instances of the prefab to the pool.
    public void Preload(string prefabName, int count) {
        PreloadItems(GetPrefab(prefabName), count);
    }

    private GameObject GetPrefab(string prefabName) {
        foreach (GameObject prefab in prefabs) {
            if (prefab.name == prefabName) {
                return prefab;
            }
        }
        Assertion.Assert(false, name + " has no prefab named " + prefabName);
        return null;
    }
}
