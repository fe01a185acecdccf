using UnityEngine;
using strange.extensions.mediation.impl;

namespace Game {
    /// <summary>
    /// Shows how far a spell is upgraded: the last unlocked item under its first upgrade item.
    /// </summary>
    public class SpellUpgradeShopItem : View {
        [SerializeField]
        private string rootShopItemId;

        [SerializeField]
        private SpellLevelView levelView;

        private void Awake() {
            Assertion.AssertNotEmpty(rootShopItemId);
            Assertion.AssertNotNull(levelView);
        }

        public void UpdateView(string lastUnlockedChildId) {
            levelView.UpdateView(lastUnlockedChildId);
        }

        public string RootShopItemId { get { return rootShopItemId; } }
    }

    /// <summary>
    /// Updates the view when it registers and after each shop purchase.
    /// </summary>
    public class SpellUpgradeShopItemMediator : Mediator {
        [Inject] public SpellUpgradeShopItem view { get; set; }
        [Inject] public GetLastUnlockedChildItemSignal getLastUnlockedChildItem { get; set; }
        [Inject] public ShopItemPurchasedSignal shopItemPurchased { get; set; }

        private ResultWrapper<string> result = new ResultWrapper<string>();

        public override void OnRegister() {
            UpdateView();
            shopItemPurchased.AddListener(delegate(ShopItemNode node) {
                UpdateView();
            });
        }

        private void UpdateView() {
            getLastUnlockedChildItem.Dispatch(view.RootShopItemId, result);
            view.UpdateView(result.Value);
        }
    }
}
