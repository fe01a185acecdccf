/*
 * Registers a singleton SimpleSqlDatabase that wraps the context view's GameDatabaseManager, then
 * dispatches UpgradeDatabaseSignal. The binding is made first so that commands triggered by the
 * signal can have a Database injected.
 */
using Velnotra;
using Velnotra.SimpleSql;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using UnityEngine;

namespace Game
{
	public class DatabaseStartCommand : Command
	{
		[Inject(ContextKeys.CONTEXT_VIEW)]
		public GameObject contextView { get; set; }
		
		[Inject]
		public UpgradeDatabaseSignal upgradeDatabase { get; set; }
		
		public DatabaseStartCommand ()
		{
		}
		
		public override void Execute ()
		{
			GameDatabaseManager manager = this.contextView.GetComponent<GameDatabaseManager>();
			
			this.injectionBinder.Bind<Database>().ToValue(new SimpleSqlDatabase(manager)).ToSingleton();
			
			this.upgradeDatabase.Dispatch();
		}
	}
}
