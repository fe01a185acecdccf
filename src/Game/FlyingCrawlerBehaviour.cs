/*
 * Builds a BananaTree behaviour tree in code for a flying crawler and ticks it each Update until
 * the crawler is killed. The root selector lists its children in priority order: a one-time
 * StartCrawl, the death sequence, an off-road check, and walking to the goal. Walking runs
 * alongside guards that fail once the crawler is dead or has a blocker. Restart, called through
 * Crawler.Init, resets the tree and clears the killed flag so ticking resumes.
 */
using BananaTree;
using UnityEngine;

namespace Game
{
	[RequireComponent(typeof(Crawler))]
	[RequireComponent(typeof(PathCrawler))]
	public class FlyingCrawlerBehaviour : CrawlerBehaviour
	{
		private const float DYING_WAIT = 5f;

		private const float GOAL_REACHED_WAIT = 5f;

		private Crawler crawler;

		private PathCrawler pathCrawler;

		private BntTree tree;

		private bool killed;

		private void Awake()
		{
			this.crawler = base.GetComponent<Crawler>();
			Assertion.AssertNotNull(this.crawler, "crawler");
			this.pathCrawler = base.GetComponent<PathCrawler>();
			Assertion.AssertNotNull(this.pathCrawler, "pathCrawler");
			this.PrepareTree();
		}

		private void PrepareTree()
		{
			BntSelector rootNode = new BntSelector("Root");
			rootNode.AddChild(new BntExecuteOnce(new BntDelegateAction("StartCrawl", delegate
			{
				this.crawler.StartCrawl();
				return BntResult.SUCCESS;
			})));
			rootNode.AddChild(this.PrepareDieSequence());
			rootNode.AddChild(this.PrepareFixOffRoad());
			rootNode.AddChild(this.PrepareMoveToGoal());
			this.tree = new BntTree("Crawler." + this.crawler.gameObject.name, rootNode);
		}

		/// <summary>
		/// When the crawler is dead, Die runs its notification and its animation or hiding. The
		/// sequence then waits DYING_WAIT (5) on WorldTime before Kill stops the tree from ticking.
		/// </summary>
		private BntNode PrepareDieSequence()
		{
			BntSequence dieSequence = new BntSequence("DieSequence");
			dieSequence.AddChild(new BntDelegateAction("IsDead", delegate
			{
				if (this.crawler.IsDead)
				{
					this.crawler.Die();
					return BntResult.SUCCESS;
				}
				return BntResult.FAILED;
			}));
			dieSequence.AddChild(new BntTimedWait("Wait", "WorldTime")
			{
				WaitTime = 
				{
					Value = DYING_WAIT
				}
			});
			dieSequence.AddChild(new BntDelegateAction("Kill", delegate
			{
				this.Kill();
				return BntResult.SUCCESS;
			}));
			return dieSequence;
		}

		private BntNode PrepareAttackBlocker()
		{
			BntSequence attackSequence = new BntSequence("AttackBlocker");
			attackSequence.AddChild(new BntDelegateAction("AttackIfHasTarget", delegate
			{
				if (this.crawler.HasBlocker())
				{
					this.crawler.CachedUnit.View.DoAttack();
					this.crawler.AttackTarget();
					return BntResult.SUCCESS;
				}
				return BntResult.FAILED;
			}));
			attackSequence.AddChild(this.PrepareAttackRateWait());
			attackSequence.AddChild(this.PrepareCheckTargetValidity());
			return attackSequence;
		}

		private BntNode PrepareAttackRateWait()
		{
			BntParallel attackRateWait = new BntParallel("AttackRateWait");
			attackRateWait.AddChild(new BntDelegateAction("IsDead", delegate
			{
				if (this.crawler.IsDead)
				{
					return BntResult.FAILED;
				}
				return BntResult.SUCCESS;
			}, delegate
			{
				if (this.crawler.IsDead)
				{
					return BntResult.FAILED;
				}
				return BntResult.SUCCESS;
			}, null));
			BntTimedWait wait = new BntTimedWait("WaitAttackInterval", "WorldTime");
			attackRateWait.AddChild(new BntDelegateAction("SetWaitTime", delegate
			{
				wait.WaitTime.Value = 1f / this.crawler.CachedUnit.GetAttackRate();
				return BntResult.SUCCESS;
			}));
			attackRateWait.AddChild(wait);
			return attackRateWait;
		}

		private BntNode PrepareCheckTargetValidity()
		{
			BntSelector selector = new BntSelector("CheckTargetValidity");
			selector.AddChild(new BntDelegateAction("IsTargetValid", delegate
			{
				if (!this.crawler.IsCurrentTargetValid())
				{
					return BntResult.FAILED;
				}
				return BntResult.SUCCESS;
			}));
			selector.AddChild(new BntDelegateAction("LookForOtherBlockers", delegate
			{
				this.crawler.ClearFromCurrentCombat();
				this.crawler.CheckForAttackers();
				return BntResult.SUCCESS;
			}));
			return selector;
		}

		/// <summary>
		/// This always returns FAILED, so the selector moves on to MoveToGoal after the check, with
		/// the path planned again first if the crawler stands on an unreachable tile.
		/// </summary>
		private BntNode PrepareFixOffRoad()
		{
			return new BntDelegateAction("CheckOffRoad", delegate
			{
				if (!this.crawler.IsOnRoad())
				{
					this.crawler.ResolvePath();
				}
				return BntResult.FAILED;
			});
		}

		private BntNode PrepareMoveToGoal()
		{
			BntSequence moveToGoal = new BntSequence("MoveToGoal");
			// Takes the next path segment only while segments remain; otherwise the sequence fails
			// here before moving.
			moveToGoal.AddChild(new BntDelegateAction("HasMorePath", delegate
			{
				if (!this.pathCrawler.HasMorePaths())
				{
					return BntResult.FAILED;
				}
				this.pathCrawler.DetermineNextPath();
				return BntResult.SUCCESS;
			}));
			moveToGoal.AddChild(this.PrepareMoveToPath());
			moveToGoal.AddChild(this.PrepareGoalReached());
			return moveToGoal;
		}

		private BntNode PrepareMoveToPath()
		{
			BntParallel walkParallel = new BntParallel("MoveToPath");
			walkParallel.AddChild(new BntDelegateAction("IsDead", delegate
			{
				if (this.crawler.IsDead)
				{
					return BntResult.FAILED;
				}
				return BntResult.SUCCESS;
			}, delegate
			{
				if (this.crawler.IsDead)
				{
					return BntResult.FAILED;
				}
				return BntResult.SUCCESS;
			}, null));
			// Once PrepareAttack sets a blocker, this guard returns FAILED and stops the walk.
			walkParallel.AddChild(new BntDelegateAction("HasBlocker", delegate
			{
				if (this.crawler.HasBlocker())
				{
					return BntResult.FAILED;
				}
				return BntResult.SUCCESS;
			}, delegate
			{
				if (this.crawler.HasBlocker())
				{
					return BntResult.FAILED;
				}
				return BntResult.SUCCESS;
			}, null));
			walkParallel.AddChild(new BntDelegateAction("ResolveDirectionToTargetPathTile", delegate
			{
				this.crawler.ResolveDirectionToTargetPathTile();
				this.crawler.CachedUnit.View.DoMove();
				return BntResult.SUCCESS;
			}));
			BntMoveToCheckByDistance moveAction = new BntMoveToCheckByDistance("MovementCheckByDistance", this.crawler.SelfTransform, false, true, 0f, "WorldTime");
			// The first delegate sets the move target to the current path segment's position. The
			// second copies the unit's speed into the move action and reapplies the tilemap z
			// position.
			walkParallel.AddChild(new BntDelegateAction("MaintainMovement", delegate
			{
				moveAction.TargetPosition.Value = this.pathCrawler.GetTargetPathPosition();
				return BntResult.SUCCESS;
			}, delegate
			{
				moveAction.Speed.Value = this.crawler.CachedUnit.GetSpeed();
				this.crawler.CachedUnit.SetTilemapZPosition();
				return BntResult.SUCCESS;
			}, null));
			walkParallel.AddChild(moveAction);
			return walkParallel;
		}

		private BntNode PrepareGoalReached()
		{
			BntSequence goalReachedSequence = new BntSequence("GoalReached");
			goalReachedSequence.AddChild(new BntDelegateAction("CheckGoalReached", delegate
			{
				// The goal counts as reached only when no path segments remain. OnGoalReached then
				// hides the crawler and notifies the manager, and after GOAL_REACHED_WAIT (5) Kill
				// stops the tree.
				if (this.pathCrawler.HasMorePaths())
				{
					return BntResult.FAILED;
				}
				this.crawler.OnGoalReached();
				return BntResult.SUCCESS;
			}));
			goalReachedSequence.AddChild(new BntTimedWait("Wait", "WorldTime")
			{
				WaitTime = 
				{
					Value = GOAL_REACHED_WAIT
				}
			});
			goalReachedSequence.AddChild(new BntDelegateAction("Kill", delegate
			{
				this.Kill();
				return BntResult.SUCCESS;
			}));
			return goalReachedSequence;
		}

		private void Kill()
		{
			this.crawler.CachedUnit.Kill();
			// Setting killed stops Update from ticking the tree until Restart clears it.
			this.killed = true;
		}

		public override void Restart()
		{
			this.tree.Reset();
			this.killed = false;
		}

		private void Update()
		{
			if (this.killed)
			{
				return;
			}
			this.tree.Update();
		}
	}
}
