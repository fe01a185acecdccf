/*
 * Behaviour-tree condition that succeeds while the cached Rally component reports it is in its
 * rally point and fails otherwise, checked on start and on every update.
 */
using BananaTree;
using Game;

namespace Game
{
	[ActionGroup("Game.Rally")]
	public class IsInRallyPoint : BntCachedComponentAction<Rally>
	{
		public override BntResult Start()
		{
			return GetCachedComponent().IsInRallyPoint() ? BntResult.SUCCESS : BntResult.FAILED;
		}

		public override BntResult Update()
		{
			return GetCachedComponent().IsInRallyPoint() ? BntResult.SUCCESS : BntResult.FAILED;
		}

		public override BntResult FixedUpdate()
		{
			return BntResult.SUCCESS;
		}
	}
}
