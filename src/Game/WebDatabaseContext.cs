/*
 * Configures a StrangeIoC signal context. mapBindings injects the profile property entries taken
 * from the DatabaseBootstrap on the context view and binds several signals as singletons. It
 * routes each listed signal to NullCommand or a specific command, and pairs views with their
 * mediators.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using strange.extensions.context.impl;

namespace Game {
    public class WebDatabaseContext : SignalContext {
        public WebDatabaseContext(MonoBehaviour contextView)
        : base(contextView) {
        }

        protected override void mapBindings() {
            // Keeps whatever the base context maps before adding these bindings.
            base.mapBindings();

            // The context view must carry DatabaseBootstrap; otherwise GetComponent returns null
            // and reading Entries throws.
            DatabaseBootstrap bootstrap = ((GameObject)GetContextView()).GetComponent<DatabaseBootstrap>();
            // ToValue injects this one existing object, so every consumer shares the bootstrap's
            // entries.
            injectionBinder.Bind<IPlayerProfilePropertyEntries>().ToValue(bootstrap.Entries);
            injectionBinder.Bind<ICrawlerDiscovery>().To<CrawlerDiscovery>().ToSingleton();
            // ToSingleton gives every injectee the same signal, so the mediators'
            // PlayerPropertyUpdatedSignal listeners hear dispatches made anywhere in the context.
            injectionBinder.Bind<ShopItemPurchasedSignal>().ToSingleton();
			injectionBinder.Bind<PlayerPropertyUpdatedSignal>().ToSingleton();
			injectionBinder.Bind<BroadcastMaxLevelSignal>().ToSingleton();
            injectionBinder.Bind<AddConsumablePurchaseSignal>().ToSingleton();
            injectionBinder.Bind<HasConsumablePurchaseSignal>().ToSingleton();

            // Once() drops the binding after its first dispatch.
            commandBinder.Bind<StartSignal>().To<NullCommand>().Once();
            commandBinder.Bind<UpgradeDatabaseSignal>().To<NullCommand>().Once();

			// Pooled() reuses command instances across dispatches instead of constructing one each
			// time.
			commandBinder.Bind<GetMaxLevelSignal>().To<GetMaxLevelCommand>().Pooled();
            commandBinder.Bind<SaveMaxLevelSignal>().To<WebSaveMaxLevelCommand>().Pooled();
            // Signals bound to NullCommand are still accepted here, but NullCommand is the only
            // command they run.
            commandBinder.Bind<SaveLevelPerformanceSignal>().To<NullCommand>().Pooled();
            commandBinder.Bind<LoadLevelPerformanceSignal>().To<NullCommand>().Pooled();
            commandBinder.Bind<LoadSoftCurrencySignal>().To<WebLoadSoftCurrencyCommand>().Pooled();
            commandBinder.Bind<SaveSoftCurrencySignal>().To<NullCommand>().Pooled();
            commandBinder.Bind<AddSoftCurrencyLogSignal>().To<NullCommand>().Pooled();
            commandBinder.Bind<CreateShopItemTreeIfMissingSignal>().To<NullCommand>().Pooled();
            commandBinder.Bind<PurchaseShopItemSignal>().To<NullCommand>().Pooled();
			commandBinder.Bind<LoadShopItemStateSignal>().To<DummyLoadShopItemStateCommand>().Pooled();
            commandBinder.Bind<GetLastUnlockedChildItemSignal>().To<WebGetLastUnlockedChildItemCommand>().Pooled();
			commandBinder.Bind<ClearPurchasesSignal>().To<NullCommand>().Pooled();
			commandBinder.Bind<GameOpenedSignal>().To<NullCommand>().Pooled();
			// The mediators read their ResultWrapper right after dispatching these get signals, so
			// these commands must fill it before returning.
			commandBinder.Bind<GetPlayerPropertySignal>().To<WebGetPlayerPropertyCommand>().Pooled();
			commandBinder.Bind<SetIntPlayerPropertySignal>().To<WebSetIntPlayerPropertyCommand>().Pooled();
			commandBinder.Bind<GetIntPlayerPropertySignal>().To<WebGetIntPlayerPropertyCommand>().Pooled();
			commandBinder.Bind<IncrementPlayerPropertySignal>().To<WebIncrementPlayerPropertyCommand>().Pooled();
            commandBinder.Bind<CrawlerCreatedSignal>().To<CrawlerCreatedCommand>().Pooled();
			commandBinder.Bind<SaveDiscoveredCrawlersSignal>().To<NullCommand>().Pooled();
			commandBinder.Bind<LoadDiscoveredCrawlersSignal>().To<NullCommand>().Pooled();




			// When a view of the bound type registers, mediationBinder creates the paired mediator
			// and injects that view into it.
			mediationBinder.Bind<LevelPerformanceManager>().To<LevelPerformanceManagerMediator>();
			mediationBinder.Bind<SoftCurrencyManager>().To<SoftCurrencyManagerMediator>();
			mediationBinder.Bind<ShopItemTree>().To<ShopItemTreeMediator>();
			mediationBinder.Bind<SpellUpgradeShopItem>().To<SpellUpgradeShopItemMediator>();
			// These two bindings attach the player-profile views to the mediators that read and
			// write their properties.
			mediationBinder.Bind<PlayerProfileIntResourceView>().To<PlayerProfileIntResourceMediator>();
			mediationBinder.Bind<PlayerProfilePropertyView>().To<PlayerProfilePropertyMediator>();
			mediationBinder.Bind<ActivateOnMaxLevelReached>().To<ActivateOnMaxLevelReachedMediator>();
            mediationBinder.Bind<CrawlerDiscoveryManagerView>().To<CrawlerDiscoveryManagerMediator>();

            mediationBinder.Bind<AdView>().To<AdMediator>();
        }
    }
}
