/*
 * Behaviour-tree action that asks the cached Rally component to resolve its path once when
 * started, then reports success at once.
 */
using BananaTree;
using Game;

namespace Game
{
	[ActionGroup("Game.Rally")]
	public class ResolvePathToRallyPoint : BntCachedComponentAction<Rally>
	{
		public override BntResult Start()
		{
			GetCachedComponent().ResolvePathToRallyPoint();
			return BntResult.SUCCESS;
		}

		public override BntResult Update()
		{
			return BntResult.SUCCESS;
		}

		public override BntResult FixedUpdate()
		{
			return BntResult.SUCCESS;
		}
	}
}
