/*
 * Drives a ground crawler every frame with a behaviour tree built in Awake. The root selector
 * tries its branches in order: start crawling once, the die sequence, attacking a blocker,
 * off-road correction, then moving along the path to the goal. This puts dying ahead of fighting
 * and fighting ahead of walking. Death and reaching the goal both wait five seconds of WorldTime
 * before Kill. Kill sets the killed flag, which stops Update from ticking the tree until Restart.
 */
using UnityEngine;
using Common;
using BananaTree;

namespace Game
{
	[RequireComponent(typeof(Crawler))]
	[RequireComponent(typeof(PathCrawler))]
	public class GroundCrawlerBehaviour : CrawlerBehaviour
	{
		/// <summary>
		/// Seconds waited after Die before Kill.
		/// </summary>
		private const float DYING_WAIT = 5f;
		/// <summary>
		/// Seconds waited after OnGoalReached before Kill.
		/// </summary>
		private const float GOAL_REACHED_WAIT = 5f;
		
		private Crawler crawler;
		private PathCrawler pathCrawler;
		
		private BntTree tree;
		private bool killed;
		
		void Awake()
		{
			this.crawler = this.GetComponent<Crawler>();
			Assertion.AssertNotNull(this.crawler, "crawler");
			this.pathCrawler = this.GetComponent<PathCrawler>();
			Assertion.AssertNotNull(this.pathCrawler, "pathCrawler");
			
			// PrepareTree reads the crawler's name and SelfTransform while building, so both
			// components must be fetched first.
			this.PrepareTree();
		}
		
		private void PrepareTree()
		{
			BntSelector rootNode = new BntSelector("Root");
			// BntExecuteOnce wraps StartCrawl so it is not repeated on every tick.
			rootNode.AddChild(new BntExecuteOnce(
				new BntDelegateAction("StartCrawl", () =>
				{
					this.crawler.StartCrawl();
					return BntResult.SUCCESS;
				})
			));
			rootNode.AddChild(this.PrepareDieSequence());
			rootNode.AddChild(this.PrepareAttackBlocker());
			rootNode.AddChild(this.PrepareFixOffRoad());
			rootNode.AddChild(this.PrepareMoveToGoal());
			
			this.tree = new BntTree("Crawler." + this.crawler.gameObject.name, rootNode);
		}
			
		private BntNode PrepareDieSequence()
		{
			BntSequence dieSequence = new BntSequence("DieSequence");
			dieSequence.AddChild(new BntDelegateAction("IsDead", () => 				
			{
				// Die is called as this condition passes, so the wait and Kill follow. A living
				// crawler fails here, and the selector tries the next branch.
				if (this.crawler.IsDead)
				{
					this.crawler.Die();
					return BntResult.SUCCESS;
				}
				else
				{
					return BntResult.FAILED;
				}
			}));
			BntTimedWait waitToDie = new BntTimedWait("Wait", "WorldTime");
			waitToDie.WaitTime.Value = DYING_WAIT;
			dieSequence.AddChild(waitToDie);
			dieSequence.AddChild(new BntDelegateAction("Kill", () =>
			{
				this.Kill();
				return BntResult.SUCCESS;
			}));		
			return dieSequence;
		}
		
		private BntNode PrepareAttackBlocker()
		{
			BntSequence attackSequence = new BntSequence("AttackBlocker");
			attackSequence.AddChild(new BntDelegateAction("AttackIfHasTarget",
				() =>
				{
				if (this.crawler.HasBlocker())
				{
					this.crawler.CachedUnit.View.DoAttack();
					this.crawler.AttackTarget();	
					return BntResult.SUCCESS;
				}
				else
				{
					return BntResult.FAILED;
				}
			}));
			// After a strike, the sequence waits one attack interval and then rechecks the target.
			attackSequence.AddChild(this.PrepareAttackRateWait());
			attackSequence.AddChild(this.PrepareCheckTargetValidity());
			return attackSequence;
		}
		
		private BntNode PrepareAttackRateWait()
		{
			BntParallel attackRateWait = new BntParallel("AttackRateWait");			
			attackRateWait.AddChild(
				new BntDelegateAction("IsDead", () => 
				{	
					if (this.crawler.IsDead)
					{
						return BntResult.FAILED;
					}
					else
					{
						return BntResult.SUCCESS;
					}
				}
				,() => 
				{
					if (this.crawler.IsDead)
					{
						return BntResult.FAILED;
					}
					else
					{
						return BntResult.SUCCESS;
					}
				}));
			BntTimedWait wait = new BntTimedWait("WaitAttackInterval", "WorldTime");
			attackRateWait.AddChild(new BntDelegateAction("SetWaitTime", 
				() =>
				{
					// Recomputed on every pass from the current attack rate; e.g. a rate of 2
					// gives a 0.5 second wait.
					wait.WaitTime.Value = 1f / this.crawler.CachedUnit.GetAttackRate();
					return BntResult.SUCCESS;
				}));
			attackRateWait.AddChild(wait);
			return attackRateWait;
		}
		
		private BntNode PrepareCheckTargetValidity()
		{
			BntSelector selector = new BntSelector("CheckTargetValidity");
			selector.AddChild(
				new BntDelegateAction("IsTargetValid", () =>
				{
				// An invalid target makes the fallback run: the crawler leaves its current combat
				// and looks for other attackers. That fallback always succeeds, so the check
				// succeeds either way.
				if (this.crawler.IsCurrentTargetValid())
				{
					return BntResult.SUCCESS;
				}
				else
				{					
					return BntResult.FAILED;
				}
			}));
			selector.AddChild(
				new BntDelegateAction("LookForOtherBlockers", () =>
				{
					this.crawler.ClearFromCurrentCombat();
					this.crawler.CheckForAttackers();
					return BntResult.SUCCESS;
				}));
			return selector;
		}

		private BntNode PrepareFixOffRoad()
		{
			return new BntDelegateAction("CheckOffRoad",
				() =>
				{
					// Always returns FAILED, so the selector continues to MoveToGoal in the same
					// tick after re-resolving the path if the crawler has left the road.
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
			moveToGoal.AddChild(new BntDelegateAction("HasMorePath",
				() =>
				{
					// Selects the next path segment before walking it; with none left, MoveToGoal
					// fails here.
					if (this.pathCrawler.HasMorePaths())
					{
						this.pathCrawler.DetermineNextPath();
						return BntResult.SUCCESS;
					}
					else 
					{
						return BntResult.FAILED;
					}
				}));
			
			moveToGoal.AddChild(PrepareMoveToPath());		
			// Runs after a segment is walked. While paths remain it fails, ending the sequence so
			// a later tick starts the next segment. After the last segment it calls OnGoalReached,
			// waits and kills.
			moveToGoal.AddChild(PrepareGoalReached());
			return moveToGoal;
		}
		
		private BntNode PrepareMoveToPath()
		{
			BntParallel walkParallel = new BntParallel("MoveToPath");
			walkParallel.AddChild(new BntDelegateAction("IsDead",
				()=> 
				{
					if (this.crawler.IsDead)
					{
						return BntResult.FAILED;
					}
					else
					{
						return BntResult.SUCCESS;
					}
				}, ()=> 
				{
					if (this.crawler.IsDead)
					{
						return BntResult.FAILED;
					}
					else
					{
						return BntResult.SUCCESS;
					}
				}));
			
			// A blocker makes this child fail and stops the walk, so the attack branch can run on
			// a later tick.
			walkParallel.AddChild(new BntDelegateAction("HasBlocker",
				()=> 
				{
					if (this.crawler.HasBlocker())
					{
						return BntResult.FAILED;
					}
					else
					{
						return BntResult.SUCCESS;
					}
				}, ()=> 
				{
					if (this.crawler.HasBlocker())
					{
						return BntResult.FAILED;
					}
					else
					{
						return BntResult.SUCCESS;
					}
				}));
			
			walkParallel.AddChild(new BntDelegateAction("ResolveDirectionToTargetPathTile",
				() => 
				{
					this.crawler.ResolveDirectionToTargetPathTile();
					this.crawler.CachedUnit.View.DoMove();
					return BntResult.SUCCESS;
				}));
			
			// Target position and speed are filled in by MaintainMovement below.
			BntMoveToCheckByDistance moveAction = 
				new BntMoveToCheckByDistance("MovementCheckByDistance", 
																this.crawler.SelfTransform, false, true, 0f, 
						                     					"WorldTime");
			walkParallel.AddChild(
				new BntDelegateAction("MaintainMovement",
					() => 
					{
						// The first delegate points the move at the current path tile target; the
						// second also keeps the tilemap z position in step.
						moveAction.TargetPosition.Value = this.pathCrawler.GetTargetPathPosition();	
						return BntResult.SUCCESS;
					},
					() =>
					{
						// Speed might have changed (e.g. freezer) so we recompute
						moveAction.Speed.Value = this.crawler.CachedUnit.GetSpeed();
						this.crawler.CachedUnit.SetTilemapZPosition();
						return BntResult.SUCCESS;
					}
					));
			walkParallel.AddChild(moveAction);
			return walkParallel;
		}
		
		private BntNode PrepareGoalReached()
		{
			BntSequence goalReachedSequence = new BntSequence("GoalReached");
			goalReachedSequence.AddChild(
				new BntDelegateAction("CheckGoalReached", () => 
				{
					if (this.pathCrawler.HasMorePaths())
					{	
						return BntResult.FAILED;
					}
					else
					{
						this.crawler.OnGoalReached();
						return BntResult.SUCCESS;
					}
				}));
			BntTimedWait waitToKill = new BntTimedWait("Wait", "WorldTime");
			waitToKill.WaitTime.Value = GOAL_REACHED_WAIT;
			goalReachedSequence.AddChild(waitToKill);
			goalReachedSequence.AddChild(new BntDelegateAction("Kill", () =>
			{
				this.Kill();
				return BntResult.SUCCESS;
			}));		
			return goalReachedSequence;
		}
		
		private void Kill()
		{
			this.crawler.CachedUnit.Kill();
			this.killed = true;
		}
		
		public override void Restart()
		{
			// Resetting the tree and clearing killed lets Update tick it again from the StartCrawl
			// branch.
			this.tree.Reset();
			this.killed = false;
		}
		
		void Update()
		{
			if (this.killed)
			{
				return;
			}
			this.tree.Update();
		}
	}
}
