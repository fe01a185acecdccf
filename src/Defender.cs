/*
 * Drives one defender unit that a building spawns. It picks a crawler to fight, holds a combat
 * session with it, walks toward it along cached paths and deals damage, and behaviour-tree actions
 * call these public methods one step at a time. Awake caches sibling components and scene systems,
 * and Init must follow before any target or path method, since it sets the owning building, the
 * tile map parser and the unit view. Targeting state is the pair currentCombatSession and target:
 * CheckForTargets fills both, ClearTarget empties both, and HasTarget reads only the session.
 * Pathing runs ResolvePathToCrawler first, then HasMorePaths and ResolveNextPath in a loop, with
 * GetCurrentPathWorldPosition giving each point.
 */
using BananaTree;
using Common;
using Common.Log;
using Common.Notification;
using Game;
using Game.Achievements;
using Game.Unit;
using System.Collections;
using UnityEngine;

public class Defender : BaseBehaviour, NotificationHandler
{
    private const string TARGET_DIED = "TargetDied";
    private const string TARGET_UNREACHABLE = "TargetUnreachable";
    private static readonly string EVENT_REGISTER_AS_ATTACKING_SUCCESS = "RegisterAsAttackingSuccess";
    private static readonly string EVENT_TARGET_BECAME_INVALID = "TargetBecameInvalid";

    private TileRange tileRange;

    [SerializeField]
    private BananaTreeBehaviour behaviour;

    /// <summary>
    /// Replaced with a fresh instance in Awake, so whatever the inspector holds here is not kept.
    /// </summary>
    [SerializeField]
    private DefenderTarget target;

    private PathCrawler pathCrawler;

    private Combat selfCombat;

    private CombatSystem combatSystem;

    [SerializeField]
    private CombatSession currentCombatSession;

    private CrawlerManager crawlerManager;

    private Unit unit;

    private UnitView unitView;

    [SerializeField]
    private SphereCollider attackRangeSphere;

    /// <summary>
    /// Copied once from attackRangeSphere in Awake; IsTargetWithinAttackRange does not see later
    /// changes to the sphere's radius.
    /// </summary>
    private float attackRangeRadius;

    [SerializeField]
    private Building buildingOwner;

    private DefenderTargetComparison targetComparison;

    private NotificationSystemComponent notifSystem;

    private Life life;

    private TileMapParser tileMapParser;

    private ResolveMoreViableTargetProcessor resolveMoreViableTargetProcessor;

    private void Awake()
    {
        tileRange = GetComponent<TileRange>();
        Assertion.AssertNotNull(tileRange);

        Assertion.AssertNotNull(behaviour);

        selfCombat = GetComponent<Combat>();
        Assertion.AssertNotNull(selfCombat);

        unit = GetComponent<Unit>();
        Assertion.AssertNotNull(unit);

        crawlerManager = Utils.GetRequiredComponent<CrawlerManager>("CrawlerManager");
        combatSystem = Utils.GetRequiredComponent<CombatSystem>("CombatSystem");
        // Built after combatSystem is fetched, because the processor takes it in its constructor.
        resolveMoreViableTargetProcessor = new ResolveMoreViableTargetProcessor(this, combatSystem);

        Assertion.AssertNotNull(attackRangeSphere);
        attackRangeRadius = attackRangeSphere.radius;

        pathCrawler = this.GetRequiredComponent<PathCrawler>();

        target = new DefenderTarget();
        targetComparison = new DefenderTargetComparison(this);

        notifSystem = this.GetRequiredComponent<NotificationSystemComponent>();
        notifSystem.AddHandler(this);

        life = this.GetRequiredComponent<Life>();
    }

    public void Init(Building building)
    {
        buildingOwner = building;
        tileMapParser = Utils.GetRequiredComponent<TileMapParser>("/TileMapParser");

        unitView = unit.View;
        Assertion.AssertNotNull(unitView);

        // The coroutine waits one frame before restarting the behaviour tree, so Restart runs
        // after the rest of this frame's setup.
        StartCoroutine(RestartBehaviour());

        // Drops any session still held from an earlier use of this object; it does nothing when
        // there is none.
        ClearTarget();
    }

    private IEnumerator RestartBehaviour()
    {
        yield return null;
        behaviour.Restart();
    }

    public void Die()
    {
        // Clearing first removes this defender as a blocker from the crawler's session before the
        // unit is hidden and marked dead.
        ClearTarget();

        Utils.HideObject(unitView.gameObject, true);

        unit.Die();

        NotificationInstance notification = FrequentNotifications.Start("DefenderDied");
        notification.AddParameter("UnitId", unit.UnitData.Name);
        notification.AddParameter("Position", SelfTransform.position);
        FrequentNotifications.Post(notification);

        // The building is told last, after the DefenderDied notification has been posted.
        buildingOwner.NotifyUnitDied(unit);
    }

    /// <summary>
    /// Undoes the visible effects of Die: it moves the unit to the rally start point, fixes the
    /// tile-map z, resets life and shows the view again. The target stays cleared from Die.
    /// </summary>
    public void Respawn()
    {
        Rally rally = GetComponent<Rally>();
        SelfTransform.position = rally.GetStartingRallyWorldPosition();

        unit.SetTilemapZPosition();
        unit.ResetLife();     

        Utils.ShowObject(unitView.gameObject, true);
    }

    /// <summary>
    /// Only clears the target; DefenderManager calls this when it drops a defender, and it neither
    /// hides the unit nor marks it dead.
    /// </summary>
    public void Kill()
    {
        ClearTarget();
    }

    public Unit CachedUnit
    {
        get
        {
            return unit;
        }
    }

    public string GetNotificationHandlerId()
    {
        return gameObject.name;
    }

    public void HandleNotification(Notification notification)
    {
    }

    /// <summary>
    /// Needs a current session; it starts a path search from the defender's tile to the target's
    /// tile, which HasMorePaths and ResolveNextPath then step through.
    /// </summary>
    public void ResolvePathToCrawler()
    {
        Assertion.AssertNotNull(currentCombatSession);

        pathCrawler.StartCrawl(SelfTileTransform.TilePosition, target.TilePosition);
    }

    public bool HasMorePaths()
    {
        return pathCrawler.HasMorePaths();
    }

    /// <summary>
    /// Advances to the next path point and turns the view to face from the current tile toward that
    /// point's tile.
    /// </summary>
    public void ResolveNextPath()
    {
        pathCrawler.DetermineNextPath();

        unitView.ResolveDirection(SelfTileTransform.TilePosition, pathCrawler.CurrentTargetTilePosition);
    }

    public Vector3 GetCurrentPathWorldPosition()
    {
        return pathCrawler.GetTargetPathPosition();
    }

    public DefenderTarget Target
    {
        get
        {
            return target;
        }
    }

    public CombatSession CurrentCombatSession
    {
        get
        {
            return currentCombatSession;
        }
    }

    /// <summary>
    /// Tests the target's position against the owning building's vision range, not the defender's
    /// own; it needs a target set.
    /// </summary>
    public bool IsTargetInRange()
    {
        return buildingOwner.IsWithinVisionRange(target.TargetTransform.position);
    }

    /// <summary>
    /// False with no session or a dead target; otherwise it reruns the full IsValidForTarget
    /// checks, vision range included, on the cached crawler.
    /// </summary>
    public bool IsTargetValid()
    {
        if (currentCombatSession == null)
        {
            return false;
        }

        if (currentCombatSession.IsTargetDead())
        {
            return false;
        }

        return IsValidForTarget(target.TargetCrawler, true);
    }

    /// <summary>
    /// Reads only the session, so a session whose target has died still counts as a target until it
    /// is cleared.
    /// </summary>
    public bool HasTarget()
    {
        return currentCombatSession != null;
    }

    /// <summary>
    /// The blocker is removed before the session reference is dropped; in the other order the
    /// defender would stay registered on a session it no longer holds.
    /// </summary>
    public void ClearTarget()
    {
        if (currentCombatSession == null)
        {
            return;
        }

        currentCombatSession.RemoveBlocker(selfCombat);
        currentCombatSession = null;
        target.Clear();
    }

    #region target finder

    /// <summary>
    /// Returns true only when a target was newly taken or swapped. A live current target is kept,
    /// returning false, when nobody attacks it yet, when this defender is its first attacking
    /// blocker, or when this melee defender is its first attacking melee blocker. In every other
    /// case, including no session or a dead target, a search runs.
    /// </summary>
    public bool CheckForTargets()
    {
        if (currentCombatSession != null && !currentCombatSession.IsTargetDead())
        {
            if (currentCombatSession.HasAttackingBlockers())
            {
                if (currentCombatSession.IsFirstAttackingBlocker(selfCombat))
                {
                    return false;
                }

                if (selfCombat.IsMelee() && currentCombatSession.IsFirstAttackingMeleeBlocker(selfCombat))
                {
                    return false;
                }
            }
            else
            {
                // target is still valid but it has not been attacked yet
                return false;
            }
        }

        // When the search finds nothing, the current session stays as it was, even if its target
        // is dead.
        Crawler crawler = ResolveMoreViableTarget();
        if (crawler == null)
        {
            return false;
        }

        if (currentCombatSession != null)
        {
            // replace target
            Assertion.Assert(crawler.Combat != currentCombatSession.Target);
            // Releases the old session as a blocker before the new one is requested.
            ClearTarget();
        }

        currentCombatSession = combatSystem.Request(crawler.Combat);
        currentCombatSession.RegisterBlocker(selfCombat);

        target.Change(crawler.gameObject);
        return true;
    }

    /// <summary>
    /// Resets the shared processor, lets the crawler manager feed it the crawlers in range of the
    /// building, and returns its pick, which can be null.
    /// </summary>
    private Crawler ResolveMoreViableTarget()
    {
        resolveMoreViableTargetProcessor.Reset();

        crawlerManager.ProcessCrawlersInRange(buildingOwner, resolveMoreViableTargetProcessor);

        return resolveMoreViableTargetProcessor.Result;
    }

    /// <summary>
    /// Any failed check returns false, in this order: melee against flying, outside the map, goal
    /// reached, dead, no cached defender path to the crawler's tile, then range. With
    /// checkVisionRange false, the range test is on the defender's own position within the
    /// building's movement range, not on the crawler.
    /// </summary>
    public bool IsValidForTarget(Crawler crawler, bool checkVisionRange = true)
    {
        if (crawler == null)
        {
            return false;
        }

        if (unit.UnitData.Type == UnitType.MELEE && crawler.IsFlying())
        {
            // melee units cannot target flying crawler
            return false;
        }

        if (!tileMapParser.IsInsideMap(crawler.PhysicalCenter))
        {
            return false;
        }

        if (crawler.GoalReached)
        {
            return false;
        }

        if (crawler.IsDead)
        {
            return false;
        }

        // if the target is not in a cached defender path, then it is not reachable
        if (!pathCrawler.HasPath(crawler.SelfTileTransform.TilePosition))
        {
            return false;
        }

        if (checkVisionRange)
        {
            if (!buildingOwner.IsWithinVisionRange(crawler.SelfTransform.position))
            {
                return false;
            }
        }
        else
        {
            if (!IsDefenderWithinBuildingMovementRange())
            {
                return false;
            }
        }

        return true;
    }

    public bool IsDefenderWithinBuildingMovementRange()
    {
        return buildingOwner.IsWithinMovementRange(SelfTransform.position);
    }

    /// <summary>
    /// A session is never better than itself and any session beats none; otherwise targetComparison
    /// picks between the two.
    /// </summary>
    public bool IsBetterThanCurrent(CombatSession session, CombatSession current)
    {
        if (session == current)
        {
            return false;
        }

        if (current == null)
        {
            return true;
        }

        CombatSession betterCombatSession = targetComparison.ResolveBetterSession(session, current);
        return betterCombatSession == session;
    }

    #endregion

    public bool IsTargetDead()
    {
        Assertion.AssertNotNull(currentCombatSession);
        return currentCombatSession.IsTargetDead();
    }

    /// <summary>
    /// Requires a session. Fails when the session has no target or the target no longer passes
    /// IsValidForTarget with vision range; otherwise it returns the session's own registration
    /// result.
    /// </summary>
    public bool RegisterAsAttackingToTarget()
    {
        Assertion.AssertNotNull(currentCombatSession);

        if (currentCombatSession.Target == null)
        {
            return false;
        }

        if (IsValidForTarget(currentCombatSession.Target.GetComponent<Crawler>()))
        {
            return currentCombatSession.RegisterAsAttacking(selfCombat);
        }

        return false;
    }

    /// <summary>
    /// Fails without effect when the defender is dead or the session refuses the attack. Only after
    /// a successful attack does it turn the view toward the target and post the attack or critical
    /// notification.
    /// </summary>
    public bool Attack()
    {
        Assertion.AssertNotNull(currentCombatSession);

        if (!IsAlive())
        {
            return false;
        }

        // The critical roll comes before the damage type is checked, so critical damage and the
        // critical notification are chosen even when the session is given zero.
        bool criticalHit = ResolveCriticalHit(unit.GetCriticalChance());
        int damage = criticalHit ? unit.GetCriticalDamage() : unit.GetDamage();
        if (DealDamageType.ON_ATTACK == unit.UnitData.DealDamageType)
        {
            if (!currentCombatSession.AttackTarget(selfCombat, damage))
            {
                return false;
            }
        }
        else
        {
            // Other damage types still register the attack, but with zero damage.
            if (!currentCombatSession.AttackTarget(selfCombat, 0))
            {
                return false;
            }
        }

        unitView.ResolveDirection(currentCombatSession.Target.SelfTransform);

        string notificationId = criticalHit ? unit.UnitData.NotificationOnCritical : unit.UnitData.NotificationOnAttack;

        NotificationInstance notif = FrequentNotifications.Start(notificationId);
        notif.AddParameter("Position", target.TargetUnit.ViewCenterTransform.position);
        notif.AddParameter("TilePosition", target.TilePosition);
        notif.AddParameter("AttackerUnit", unit);
        // This carries the critical or normal damage just rolled; a projectile or a splash deals
        // it for the damage types that deal none on attack.
        notif.AddParameter("Damage", damage);
        notif.AddParameter("TargetUnit", target.TargetUnit);
        FrequentNotifications.Post(notif);

        return true;
    }

    /// <summary>
    /// Random.value lies in 0 to 1 inclusive. With a chance of 0.25, about a quarter of rolls are
    /// critical; a chance of 1 or more is always critical.
    /// </summary>
    private static bool ResolveCriticalHit(float criticalChance)
    {
        float random = Random.value;
        return Comparison.TolerantLesserThanOrEquals(random, criticalChance);
    }

    /// <summary>
    /// Flattens both positions to z 0 and compares squared distances, so no square root is taken.
    /// Example: a target radius of 0.5 plus an attack radius of 1.5 gives 2, squared 4. An offset
    /// of (1.5, 1) has squared length 3.25 and is in range; (3, 0) has 9 and is not.
    /// </summary>
    public bool IsTargetWithinAttackRange()
    {
        Vector3 selfPosition = SelfTransform.position;
        selfPosition.z = 0;

        Vector3 targetPosition = target.TargetTransform.position;
        targetPosition.z = 0;

        bool withinRange = (targetPosition - selfPosition).sqrMagnitude <= (target.PhysicalRadius + attackRangeRadius) * (target.PhysicalRadius + attackRangeRadius);
        return withinRange;
    }

    public bool IsAlive()
    {
        return selfCombat.IsAlive();
    }

    public bool IsRanged()
    {
        return unit.UnitData.Type == UnitType.RANGED;
    }

    /// <summary>
    /// Posts the request on this object's own notification system rather than through
    /// FrequentNotifications.
    /// </summary>
    public void ShowLife()
    {
        notifSystem.Post(LifeView.NOTIF_REQUEST_SHOW);
    }

    public void HideLife()
    {
        notifSystem.Post(LifeView.NOTIF_REQUEST_HIDE);
    }

    public void Heal(int lifeValue)
    {
        life.Heal(lifeValue);
    }

    public void TakeDamage(int damage)
    {
        life.TakeDamage(damage);
    }
}
