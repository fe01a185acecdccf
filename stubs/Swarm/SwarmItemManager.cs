// A small working replacement for the Swarm item-manager pooling base: a pool of reusable instances per prefab.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Pools instances of prefabs under this object; free instances wait inactive until reused.</summary>
public class SwarmItemManager : MonoBehaviour {
    private Dictionary<GameObject, Stack<SwarmItem>> freeItems;
    private List<SwarmItem> activeItems;

    // Sets up the bookkeeping; the pools themselves fill on demand.
    protected void Initialize() {
        if (activeItems == null) {
            freeItems = new Dictionary<GameObject, Stack<SwarmItem>>();
            activeItems = new List<SwarmItem>();
        }
    }

    // Items carry no lifespans here, so there is nothing to advance per frame.
    protected void FrameUpdate() {
    }

    protected GameObject ActivateItem(GameObject prefab) {
        SwarmItem item = TakeItem(prefab);
        item.gameObject.SetActive(true);
        return item.gameObject;
    }

    // Placed before it is activated, so its Awake and OnEnable see the new position.
    protected GameObject ActivateItem(GameObject prefab, Vector3 position) {
        SwarmItem item = TakeItem(prefab);
        item.transform.position = position;
        item.gameObject.SetActive(true);
        return item.gameObject;
    }

    protected void PreloadItems(GameObject prefab, int count) {
        Stack<SwarmItem> free = GetFreeItems(prefab);
        for (int i = 0; i < count; i++) {
            free.Push(CreateItem(prefab));
        }
    }

    public void KillAllActiveItems() {
        Initialize();
        foreach (SwarmItem item in activeItems.ToArray()) {
            ReturnItem(item);
        }
    }

    internal void ReturnItem(SwarmItem item) {
        // Removed first, so a second Kill (or one from OnDisable) finds it already free.
        if (!activeItems.Remove(item)) {
            return;
        }
        item.gameObject.SetActive(false);
        item.transform.parent = transform;
        GetFreeItems(item.prefab).Push(item);
    }

    private SwarmItem TakeItem(GameObject prefab) {
        Stack<SwarmItem> free = GetFreeItems(prefab);
        SwarmItem item = free.Count > 0 ? free.Pop() : CreateItem(prefab);
        activeItems.Add(item);
        return item;
    }

    private Stack<SwarmItem> GetFreeItems(GameObject prefab) {
        Initialize();
        Stack<SwarmItem> free;
        if (!freeItems.TryGetValue(prefab, out free)) {
            free = new Stack<SwarmItem>();
            freeItems[prefab] = free;
        }
        return free;
    }

    private SwarmItem CreateItem(GameObject prefab) {
        if (prefab.GetComponent<SwarmItem>() == null) {
            prefab.AddComponent<SwarmItem>();
        }
        // The template is made inactive while it is cloned, so an instance wakes only when first served.
        bool templateActive = prefab.activeSelf;
        prefab.SetActive(false);
        GameObject instance = (GameObject)Instantiate(prefab);
        prefab.SetActive(templateActive);
        instance.transform.parent = transform;
        SwarmItem item = instance.GetComponent<SwarmItem>();
        item.manager = this;
        item.prefab = prefab;
        return item;
    }
}
