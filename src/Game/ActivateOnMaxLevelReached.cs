/*
 * Shows the target object only while the highest unlocked level is at least levelToCheck. Awake
 * reads that level through the GetMaxLevel query, and the mediator re-applies it whenever the
 * max-level signal is broadcast.
 */
using strange.extensions.mediation.impl;
using UnityEngine;

namespace Game
{
	public class ActivateOnMaxLevelReached : View
	{
		[SerializeField]
		private int levelToCheck;

		[SerializeField]
		private GameObject target;

		private void Awake()
		{
			Assertion.Assert(levelToCheck > 0);
			Assertion.AssertNotNull(target);

			int maxLevel = Common.Query.QuerySystem.Query<int>("GetMaxLevel");
			UpdateState(maxLevel);
		}

		public void UpdateState(int maxLevel)
		{
			// For example, with levelToCheck 5 the target is active at max level 5 or 6 and hidden
			// at 4.
			target.SetActive(maxLevel >= levelToCheck);
		}
	}

	public class ActivateOnMaxLevelReachedMediator : Mediator
	{
		[Inject]
		public ActivateOnMaxLevelReached view { get; set; }

		[Inject]
		public BroadcastMaxLevelSignal broadcast { get; set; }

		public override void OnRegister()
		{
			broadcast.AddListener((int maxLevel) => {
				view.UpdateState(maxLevel);
			});
		}
	}
}
