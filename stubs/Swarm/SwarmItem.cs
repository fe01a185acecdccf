// A small working replacement for the Swarm item-manager pooling base: the pooled item, which Kill() hands back to its pool.
using UnityEngine;

/// <summary>An instance served by a SwarmItemManager; Kill() deactivates it and returns it to that pool.</summary>
public class SwarmItem : MonoBehaviour {
    internal SwarmItemManager manager;
    internal GameObject prefab;

    public void Kill() {
        if (manager == null) {
            gameObject.SetActive(false);
            return;
        }
        manager.ReturnItem(this);
    }
}
