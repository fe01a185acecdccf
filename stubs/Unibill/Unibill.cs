// Stand-in for the Unibill in-app billing plugin: it reads its product catalogue from the game's Resources
// ("unibillInventory": one "id|description|price" line per product) and takes no payment, so every purchase ends
// cancelled (a known product) or failed (an unknown one). Only a test may set Paid to make purchases complete.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, FAILED }

public class PurchasableItem {
    public string Id;
    public string localizedDescription;
    public string localizedPriceString;
}

public class PurchaseEvent {
    public PurchasableItem PurchasedItem;
    public string Receipt;
}

public static class Unibiller {
    public static event Action<UnibillState> onBillerReady;
    public static event Action<bool> onTransactionsRestored;
    public static event Action<PurchasableItem> onPurchaseCancelled;
    public static event Action<PurchasableItem> onPurchaseFailed;
    public static event Action<PurchaseEvent> onPurchaseCompleteEvent;

    /// <summary>For tests only: purchases complete instead of being cancelled.</summary>
    public static bool Paid;

    public static List<string> Errors = new List<string>();

    private static Dictionary<string, PurchasableItem> items = new Dictionary<string, PurchasableItem>();

    public static void Initialise() {
        items.Clear();
        TextAsset inventory = (TextAsset)Resources.Load("unibillInventory", typeof(TextAsset));
        if (inventory == null) {
            Errors.Add("No product catalogue");
            onBillerReady?.Invoke(UnibillState.FAILED);
            return;
        }
        foreach (string line in inventory.text.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)) {
            string[] fields = line.Split('|');
            items[fields[0]] = new PurchasableItem { Id = fields[0], localizedDescription = fields[1], localizedPriceString = fields[2] };
        }
        onBillerReady?.Invoke(UnibillState.SUCCESS);
    }

    public static PurchasableItem GetPurchasableItemById(string id) {
        items.TryGetValue(id, out PurchasableItem item);
        return item;
    }

    public static void initiatePurchase(string productId) {
        PurchasableItem item = GetPurchasableItemById(productId);
        if (item == null) {
            onPurchaseFailed?.Invoke(new PurchasableItem { Id = productId });
        } else if (!Paid) {
            onPurchaseCancelled?.Invoke(item);
        } else {
            onPurchaseCompleteEvent?.Invoke(new PurchaseEvent { PurchasedItem = item, Receipt = "TestReceipt" });
        }
    }

    /// <summary>Nothing was ever bought from this store, so there is nothing to restore.</summary>
    public static void restoreTransactions() {
        onTransactionsRestored?.Invoke(true);
    }
}
