/*
 * Behaviour-tree actions that let a tree query and steer a Crawler component. Most resolve the
 * Crawler from the GameObject in CrawlerGo, do their work in Start and return SUCCESS or FAILED at
 * once, with Update and FixedUpdate returning SUCCESS. The condition checks re-evaluate on every
 * call. CrawlerResolvePath is the only one that stays RUNNING across frames while its A* search
 * proceeds. Attack actions play the view animation and then apply the attack through the Crawler.
 */
using BananaTree;
using Game.Unit;
using UnityEngine;

namespace Game.CrawlerNamespace {

[ActionGroup("Game.Crawler")]
public abstract class CrawlerAction : BntAction {

	/// <summary>
	/// Filled on first use by GetCrawler and reused afterwards.
	/// </summary>
	private Crawler crawler;

	protected CrawlerAction() {

	}

	public BntGameObject CrawlerGo { get; set; }

	/// <summary>
	/// Looks up the Crawler only on the first call, so reassigning CrawlerGo afterwards does not
	/// change which Crawler this action uses.
	/// </summary>
	protected Crawler GetCrawler() {
		if(crawler == null) {
			Assertion.AssertNotNull(CrawlerGo.Value);
			crawler = CrawlerGo.Value.GetComponent<Crawler>();
			Assertion.AssertNotNull(crawler);
		}
		return crawler;
	}
}

[ActionGroup("Game.Crawler")]
public class CrawlerAttackIfHasTarget : CrawlerAction {

	public CrawlerAttackIfHasTarget() {

	}

	public override BntResult Start() {
		Crawler crawler = GetCrawler();
		// FAILED when there is no blocker; otherwise this always plays and applies a melee attack,
		// whatever the target type.
		if(crawler.HasBlocker()) {
			crawler.CachedUnit.View.DoAttack();
			crawler.AttackTarget();
			return BntResult.SUCCESS;
		}
		return BntResult.FAILED;
	}

	public override BntResult Update() {
		return BntResult.SUCCESS;
	}

	public override BntResult FixedUpdate() {
		return BntResult.SUCCESS;
	}
}

[ActionGroup("Game.Crawler")]
public class CrawlerAttackMeleeOrRanged : CrawlerAction {

	public CrawlerAttackMeleeOrRanged() {

	}

	public override BntResult Start() {
		Crawler crawler = GetCrawler();
		if(crawler.HasBlocker()) {
			DoAttack(crawler);
			return BntResult.SUCCESS;
		}
		return BntResult.FAILED;
	}

	private static void DoAttack(Crawler crawler) {
		// Only MELEE and RANGED trigger an attack; any other unit type does nothing, yet Start
		// still returns SUCCESS.
		UnitType unitType = crawler.GetTargetUnitType();
		if(unitType == UnitType.MELEE) {
			MeleeAttack(crawler);
		} else if(unitType == UnitType.RANGED) {
			RangedAttack(crawler);
		}
	}

	private static void MeleeAttack(Crawler crawler) {
		crawler.CachedUnit.View.DoAttack();
		crawler.AttackTarget();
	}

	private static void RangedAttack(Crawler crawler) {
		crawler.CachedUnit.View.DoRangedAttack();
		crawler.AttackTargetAsRanged();
	}

	public override BntResult Update() {
		return BntResult.SUCCESS;
	}

	public override BntResult FixedUpdate() {
		return BntResult.SUCCESS;
	}
}

public class CrawlerDie : CrawlerAction {
	public CrawlerDie() {

	}

	public override BntResult Start() {
		Crawler crawler = GetCrawler();
		// Acts only when IsDead is already true; FAILED tells the tree the crawler is still alive.
		if(crawler.IsDead) {
			crawler.Die();
			return BntResult.SUCCESS;
		}
		return BntResult.FAILED;
	}

	public override BntResult Update() {
		return BntResult.SUCCESS;
	}

	public override BntResult FixedUpdate() {
		return BntResult.SUCCESS;
	}
}

[ActionGroup("Game.Crawler")]
public class CrawlerFixOffRoad : CrawlerAction {

	public CrawlerFixOffRoad() {

	}

	public override BntResult Start() {
		Crawler crawler = GetCrawler();
		if(!crawler.IsOnRoad()) {
			crawler.ResolvePath();
		}
		// Returns FAILED whether or not the path was re-resolved, so the repair is a side effect
		// and never counts as success.
		return BntResult.FAILED;
	}

	public override BntResult Update() {
		return BntResult.SUCCESS;
	}

	public override BntResult FixedUpdate() {
		return BntResult.SUCCESS;
	}
}

[ActionGroup("Game.Crawler")]
public class CrawlerHasBlocker : CrawlerAction {

	public CrawlerHasBlocker() {

	}

	public override BntResult Start() {
		return Evaluate();
	}

	public override BntResult Update() {
		return Evaluate();
	}

	public override BntResult FixedUpdate() {
		return Evaluate();
	}

	/// <summary>
	/// Shared by Start, Update and FixedUpdate, so the result follows the blocker on every tick.
	/// </summary>
	private BntResult Evaluate() {
		Crawler crawler = GetCrawler();
		if(crawler.HasBlocker()) {
			return BntResult.SUCCESS;
		}
		return BntResult.FAILED;
	}
}

[ActionGroup("Game.Crawler")]
public class CrawlerIsCurrentTargetValid : CrawlerAction {

	public CrawlerIsCurrentTargetValid() {

	}

	public override BntResult Start() {
		return Evaluate();
	}

	public override BntResult Update() {
		return Evaluate();
	}

	public override BntResult FixedUpdate() {
		return Evaluate();
	}

	private BntResult Evaluate() {
		Crawler crawler = GetCrawler();
		return crawler.IsCurrentTargetValid() ? BntResult.SUCCESS : BntResult.FAILED;
	}
}

public class CrawlerKill : CrawlerAction {
	public CrawlerKill() {

	}

	public override BntResult Start() {
		Crawler crawler = GetCrawler();
		// Kills the unit without checking IsDead, unlike CrawlerDie.
		crawler.CachedUnit.Kill();
		return BntResult.SUCCESS;
	}

	public override BntResult Update() {
		return BntResult.SUCCESS;
	}

	public override BntResult FixedUpdate() {
		return BntResult.SUCCESS;
	}
}

[ActionGroup("Game.Crawler")]
public class CrawlerLookForOtherBlockers : CrawlerAction {

	public CrawlerLookForOtherBlockers() {

	}

	public override BntResult Start() {
		Crawler crawler = GetCrawler();
		// The crawler leaves its current combat before looking for attackers.
		crawler.ClearFromCurrentCombat();
		crawler.CheckForAttackers();
		return BntResult.SUCCESS;
	}

	public override BntResult Update() {
		return BntResult.SUCCESS;
	}

	public override BntResult FixedUpdate() {
		return BntResult.SUCCESS;
	}
}

[ActionGroup("Game.Crawler")]
public class CrawlerOnGoalReached : BntCachedComponentAction<Crawler> {

	public CrawlerOnGoalReached() {

	}

	public override BntResult Start() {
		GetCachedComponent().OnGoalReached();
		return BntResult.SUCCESS;
	}

	public override BntResult Update() {
		return BntResult.SUCCESS;
	}

	public override BntResult FixedUpdate() {
		return BntResult.SUCCESS;
	}
}

[ActionGroup("Game.Crawler")]
public class CrawlerResolveDirectionToTargetPathTile : CrawlerAction {

	public CrawlerResolveDirectionToTargetPathTile() {

	}

	public override BntResult Start() {
		Crawler crawler = GetCrawler();
		crawler.ResolveDirectionToTargetPathTile();
		crawler.CachedUnit.View.DoMove();
		return BntResult.SUCCESS;
	}

	public override BntResult Update() {
		return BntResult.SUCCESS;
	}

	public override BntResult FixedUpdate() {
		return BntResult.SUCCESS;
	}
}

[ActionGroup("Game.Crawler")]
public class CrawlerResolvePath : CrawlerAction {

	/// <summary>
	/// Handed to MultipleFrameAStar, whose search is then advanced over several Update calls.
	/// </summary>
	private const int PROCESS_NODE_COUNT = 2;

	private JalnoRix.AStar.MultipleFrameAStar<PathTile> multipleFrameAStar = new JalnoRix.AStar.MultipleFrameAStar<PathTile>(PROCESS_NODE_COUNT);

	public CrawlerResolvePath() {

	}

	public override BntResult Start() {
		Crawler crawler = GetCrawler();
		PathTile startTile = crawler.ResolveStartTile();
		// The crawler is moved onto the start tile so the path begins where it stands.
		crawler.SelfTransform.position = startTile.WorldPosition;
		PathTile goalTile = crawler.ResolveGoalTile();
		// The result is written into PathCrawler.Path; RUNNING keeps the tree calling Update while
		// the search continues.
		multipleFrameAStar.StartResolvePath(crawler.PathCrawler.Path, startTile.NodeHandle, goalTile.NodeHandle, PathCostCalculator.GetInstance(), CrawlerReachability.GetInstance());
		return BntResult.RUNNING;
	}

	public override BntResult Update() {
		multipleFrameAStar.Update();
		// Once done, the path is asserted reachable and the crawl is reset before SUCCESS is
		// returned.
		if(multipleFrameAStar.IsDone()) {
			Crawler crawler = GetCrawler();
			Assertion.Assert(crawler.PathCrawler.Path.Reachable);
			crawler.PathCrawler.ResetCrawl();
			return BntResult.SUCCESS;
		}
		return BntResult.RUNNING;
	}

	public override BntResult FixedUpdate() {
		return BntResult.SUCCESS;
	}
}

[ActionGroup("Game.Crawler")]
public class StartCrawl : CrawlerAction {
	public StartCrawl() {

	}

	public override BntResult Start() {
		GetCrawler().StartCrawl();
		return BntResult.SUCCESS;
	}

	public override BntResult Update() {
		return BntResult.SUCCESS;
	}

	public override BntResult FixedUpdate() {
		return BntResult.SUCCESS;
	}
}

}
