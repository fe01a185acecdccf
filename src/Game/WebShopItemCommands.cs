using strange.extensions.command.impl;
using Common.Query;

namespace Game {
    /// <summary>Leaves the node in its XML state: there is no stored state to load here.</summary>
    public class DummyLoadShopItemStateCommand : Command {
        [Inject] public ShopItemNode node { get; set; }

        public override void Execute() {
        }
    }

    /// <summary>
    /// Starting from rootItemId, follows purchased items down the in-memory tree and returns the
    /// first unlocked item, or null if none is found.
    /// </summary>
    public class WebGetLastUnlockedChildItemCommand : Command {
        [Inject] public string rootItemId { get; set; }
        [Inject] public ResultWrapper<string> result { get; set; }

        public override void Execute() {
            IQueryRequest request = QuerySystem.Start("GetShopItemNode");
            request.AddParameter("ShopItemId", rootItemId);
            result.Value = Resolve(QuerySystem.Complete<ShopItemNode>());
        }

        private static string Resolve(ShopItemNode node) {
            // The starting item must never be locked.
            Assertion.Assert(!node.IsLocked());
            if (node.IsUnlocked()) {
                return node.Id;
            }
            if (node.IsBought() && node.HasChildren()) {
                foreach (ShopItemNode child in node.Children) {
                    // Only one child is followed.
                    return Resolve(child);
                }
            }
            return null;
        }
    }
}
