/*
 * Drives one enemy crawler. It turns its start and goal tile groups into a path, fights back when
 * attacked, and reports its death or arrival through notifications. An attack reaches
 * HandleNotification from the crawler's own notification component, then goes through AttackedBy
 * into PrepareAttack, which joins the attacker's combat session. A CrawlerBehaviour tree then
 * drives the fight and the walk by calling the public methods. PrepareAttack sets
 * currentCombatSession and sessionAttackingMe together and asserts both are null first, and
 * ClearFromCurrentCombat nulls both, so a crawler must be cleared before it takes a new target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common.Math;
using Common.Notification;
using Common.Utils;
using Game;
using Game.CrawlerNamespace;
using Game.Path;
using Game.Tile;
using Game.Unit;
using Game.StatusEffect;
using JalnoRix.AStar;
using UnityEngine;

public class Crawler : BaseBehaviour, NotificationHandler
{
    private static readonly string EVENT_NO_MORE_ATTACKERS = "NoMoreAttackers";

    private static readonly string EVENT_ATTACKERS_FOUND = "AttackersFound";

    private Combat selfCombat;

    private Life life;

    private Unit unit;

    private PathCrawler pathCrawler;

    private CombatSystem combatSystem;

    private string startTileGroup;

    private string goalTileGroup;

    private NotificationSystemComponent notificationSystem;

    /// <summary>
    /// Session of the unit this crawler is fighting back against. HasBlocker reports whether it is
    /// set, and AttackTarget and the target checks assert that it is.
    /// </summary>
    [SerializeField]
    private CombatSession currentCombatSession;

    /// <summary>
    /// Session in which this crawler is the target, captured when a fight starts so
    /// IsCurrentTargetValid can check that the chosen target is still attacking it.
    /// </summary>
    [SerializeField]
    private CombatSession sessionAttackingMe;

    private bool goalReached;

    [SerializeField]
    private Unit targetUnit;

    private Combat targetCombat;

    private PathManager pathManager;

    private CrawlerBehaviour behaviour;

    /// <summary>
    /// When false, ranged attackers are ignored both in AttackedBy and when CheckForAttackers picks
    /// the next target.
    /// </summary>
    [SerializeField]
    private bool canAttackRanged;

    private void Awake()
    {
        this.selfCombat = this.GetRequiredComponent<Combat>();
        this.life = this.GetRequiredComponent<Life>();
        this.unit = this.GetRequiredComponent<Unit>();
        this.pathCrawler = this.GetRequiredComponent<PathCrawler>();
        this.combatSystem = Utils.GetComponent<CombatSystem>("CombatSystem");
        Assertion.AssertNotNull(this.combatSystem);
        this.notificationSystem = this.GetRequiredComponent<NotificationSystemComponent>();
        // Registering here lets Combat.ATTACKED notifications posted through this object's
        // notification component reach HandleNotification.
        this.notificationSystem.AddHandler(this);
        this.behaviour = this.GetRequiredComponent<CrawlerBehaviour>();
    }

    public void Init(string startTileGroup, string goalTileGroup)
    {
        this.startTileGroup = startTileGroup;
        this.goalTileGroup = goalTileGroup;
        // Resetting the combat state and the goal flag lets Init be called again on the same
        // object to start over.
        this.currentCombatSession = null;
        this.sessionAttackingMe = null;
        this.goalReached = false;
        this.pathManager = LevelObjectsManager.GetInstance().PathManager;
        // RestartBehaviour yields one frame before calling Restart, so the behaviour tree restarts
        // on the frame after Init rather than inside it.
        base.StartCoroutine(this.RestartBehaviour());
    }

    private IEnumerator RestartBehaviour()
    {
        yield return null;
        this.behaviour.Restart();
    }

    public Combat Combat
    {
        get
        {
            return this.selfCombat;
        }
    }

    public Life Life
    {
        get
        {
            return this.life;
        }
    }

    public string GetNotificationHandlerId()
    {
        return base.gameObject.name;
    }

    public void HandleNotification(Notification notification)
    {
        if (Combat.ATTACKED.Equals(notification.GetId()))
        {
            Combat attacker = (Combat)notification.GetParameter(Combat.ATTACKED_BY);
            this.AttackedBy(attacker);
        }
    }

    /// <summary>
    /// Only one attacker is taken at a time. New attacks are ignored while the crawler is already
    /// engaged, when the attacker is dead, or when the attacker is ranged and canAttackRanged is
    /// false. Any other attacker goes to PrepareAttack.
    /// </summary>
    private void AttackedBy(Combat attacker)
    {
        if (this.HasBlocker())
        {
            return;
        }
        if (!attacker.IsAlive())
        {
            return;
        }
        if (attacker.IsRanged() && !this.canAttackRanged)
        {
            return;
        }
        this.PrepareAttack(attacker);
    }

    private void PrepareAttack(Combat target)
    {
        Assertion.Assert(this.currentCombatSession == null, "currentCombatSession should be null at this point");
        Assertion.Assert(target != this.Combat, "Can't attack itself");
        Assertion.Assert(this.sessionAttackingMe == null, "sessionAttackingMe should be null at this point");
        this.sessionAttackingMe = this.combatSystem.GetExistingSession(this.Combat);
        // The crawler is registered in the target's session both as a blocker and as attacking.
        // ClearFromCurrentCombat later undoes the blocker entry.
        this.currentCombatSession = this.combatSystem.Request(target);
        Assertion.Assert(this.currentCombatSession.Target == target, "Target should be consistent: " + base.gameObject.name);
        this.currentCombatSession.RegisterBlocker(this.Combat);
        this.currentCombatSession.RegisterAsAttacking(this.Combat);
        this.targetUnit = target.GetComponent<Unit>();
        Assertion.AssertNotNull(this.targetUnit);
        this.targetCombat = target;
        this.unit.View.ResolveDirection(target.SelfTransform);
    }

    public UnitType GetTargetUnitType()
    {
        Assertion.AssertNotNull(this.targetUnit);
        return this.targetUnit.UnitData.Type;
    }

    public void AttackTarget()
    {
        this.AttackTarget(this.unit.UnitData.NotificationOnAttack);
    }

    public void AttackTargetAsRanged()
    {
        this.AttackTarget(this.unit.UnitData.NotificationOnRangedAttack);
    }

    /// <summary>
    /// Damage is computed once per call. It is applied to the session at once only for
    /// DealDamageType.ON_ATTACK, and the attack notification is posted only when damage is above
    /// zero. For example, with damage 0 an ON_ATTACK unit still passes 0 to the session but posts
    /// nothing.
    /// </summary>
    public void AttackTarget(string notificationOnAttack)
    {
        Assertion.AssertNotNull(this.currentCombatSession);
        int damage = this.unit.GetDamage();
        if (this.unit.UnitData.DealDamageType == DealDamageType.ON_ATTACK)
        {
            this.currentCombatSession.AttackTarget(this.selfCombat, damage);
        }
        if (damage > 0)
        {
            NotificationInstance notificationInstance = FrequentNotifications.Start(notificationOnAttack);
            notificationInstance.AddParameter("Position", this.targetUnit.PhysicalCenter);
            notificationInstance.AddParameter("AttackerUnit", this.unit);
            // The payload carries the damage value computed above; a projectile or a splash deals
            // it for the damage types that deal none on attack.
            notificationInstance.AddParameter("Damage", damage);
            notificationInstance.AddParameter("TargetUnit", this.targetUnit);
            FrequentNotifications.Post(notificationInstance);
        }
    }

    public bool IsCurrentTargetDead()
    {
        Assertion.AssertNotNull(this.currentCombatSession);
        return this.currentCombatSession.IsTargetDead();
    }

    /// <summary>
    /// A target stays valid only while it is alive and the session targeting this crawler still
    /// lists it among its attacking blockers. This may only be called after PrepareAttack, because
    /// both session fields are asserted.
    /// </summary>
    public bool IsCurrentTargetValid()
    {
        Assertion.AssertNotNull(this.currentCombatSession);
        if (this.currentCombatSession.IsTargetDead())
        {
            return false;
        }
        Assertion.AssertNotNull(this.sessionAttackingMe);
        return this.sessionAttackingMe.IsAttackingBlocker(this.currentCombatSession.Target);
    }

    /// <summary>
    /// Removes this crawler's blocker entry from the target's session. If the held session's target
    /// is no longer targetCombat, the combat system is asked for the target's current session
    /// instead, and nothing is removed when there is none. Both session fields are nulled at the
    /// end, which makes HasBlocker false and lets PrepareAttack run again.
    /// </summary>
    public void ClearFromCurrentCombat()
    {
        Assertion.AssertNotNull(this.currentCombatSession);
        if (this.currentCombatSession.Target == this.targetCombat)
        {
            if (this.currentCombatSession.IsBlocker(this.Combat))
            {
                this.currentCombatSession.RemoveBlocker(this.Combat);
            }
        }
        else if (this.combatSystem.HasExistingSession(this.targetCombat))
        {
            CombatSession existingSession = this.combatSystem.GetExistingSession(this.targetCombat);
            if (existingSession.IsBlocker(this.Combat))
            {
                existingSession.RemoveBlocker(this.Combat);
            }
        }
        this.currentCombatSession = null;
        this.sessionAttackingMe = null;
    }

    public bool HasBlocker()
    {
        return this.currentCombatSession != null;
    }

    /// <summary>
    /// Picks a new opponent from the session that targets this crawler. Melee blockers come first,
    /// and ranged blockers are considered only when canAttackRanged is true. Nothing happens when
    /// no session targets this crawler.
    /// </summary>
    public void CheckForAttackers()
    {
        if (!this.combatSystem.HasExistingSession(this.Combat))
        {
            return;
        }
        CombatSession existingSession = this.combatSystem.GetExistingSession(this.Combat);
        if (existingSession.HasAttackingMeleeBlockers())
        {
            Combat firstAttackingMeleeBlocker = existingSession.GetFirstAttackingMeleeBlocker();
            this.PrepareAttack(firstAttackingMeleeBlocker);
        }
        else if (this.canAttackRanged && existingSession.HasAttackingRangedBlockers())
        {
            Combat firstAttackingRangedBlocker = existingSession.GetFirstAttackingRangedBlocker();
            this.PrepareAttack(firstAttackingRangedBlocker);
        }
    }

    public void ResolveDirectionToTargetPathTile()
    {
        this.unit.View.ResolveDirection(this.SelfTileTransform.TilePosition, this.pathCrawler.CurrentTargetTilePosition);
    }

    /// <summary>
    /// Plans a path from the start group's tile to the goal group's tile and moves the transform
    /// onto the start tile, so the crawler appears at its spawn point.
    /// </summary>
    public void StartCrawl()
    {
        PathTile pathTile = this.pathManager.ResolveStartTile(this.startTileGroup);
        PathTile goal = this.pathManager.ResolveGoalTile(this.goalTileGroup);
        this.pathCrawler.StartCrawl(pathTile, goal, CrawlerReachability.GetInstance());
        this.SelfTransform.position = pathTile.WorldPosition;
    }

    public PathTile ResolveStartTile()
    {
        return this.pathManager.ResolveStartTile(this.startTileGroup);
    }

    public PathTile ResolveGoalTile()
    {
        return this.pathManager.ResolveGoalTile(this.goalTileGroup);
    }

    /// <summary>
    /// Plans again from the tile the crawler stands on to the same goal; the flying behaviour calls
    /// this when IsOnRoad fails.
    /// </summary>
    public void ResolvePath()
    {
        PathTile pathTile = this.pathManager.GetPathTile(this.SelfTileTransform.TilePosition);
        PathTile goal = this.pathManager.ResolveGoalTile(this.goalTileGroup);
        this.pathCrawler.StartCrawl(pathTile, goal, CrawlerReachability.GetInstance());
    }

    /// <summary>
    /// Uses the same CrawlerReachability rule as path planning, so a tile marked as defender path
    /// counts as off road.
    /// </summary>
    public bool IsOnRoad()
    {
        IntVector2 tilePosition = this.SelfTileTransform.TilePosition;
        return LevelObjectsManager.GetInstance().PathManager.IsReachable(tilePosition, CrawlerReachability.GetInstance());
    }

    /// <summary>
    /// Leaves any fight first, so the target's session no longer lists this crawler as a blocker.
    /// It then posts CrawlerDied, which makes CrawlerManager drop it from its list. The body plays
    /// a death animation when the view has one and is hidden otherwise.
    /// </summary>
    public void Die()
    {
        if (this.currentCombatSession != null)
        {
            this.ClearFromCurrentCombat();
        }
        NotificationInstance notificationInstance = FrequentNotifications.Start("CrawlerDied");
        notificationInstance.AddParameter("CrawlerObject", base.gameObject);
        notificationInstance.AddParameter("UnitId", this.unit.UnitData.Name);
        notificationInstance.AddParameter("Position", this.unit.PhysicalCenter);
        FrequentNotifications.Post(notificationInstance);
        if (this.CachedUnit.View.HasDieAnimation())
        {
            this.CachedUnit.View.DoDie();
        }
        else
        {
            Utils.HideObject(base.gameObject, true);
        }
        this.unit.Die();
    }

    /// <summary>
    /// Unlike Die, this posts nothing and leaves the object visible; it only detaches the crawler
    /// from combat.
    /// </summary>
    public void Kill()
    {
        if (this.currentCombatSession != null)
        {
            this.ClearFromCurrentCombat();
        }
    }

    /// <summary>
    /// Marks arrival, hides the object and posts CrawlerReachedGoal, which CrawlerManager handles
    /// the same way as a death.
    /// </summary>
    public void OnGoalReached()
    {
        this.goalReached = true;
        Utils.HideObject(base.gameObject, true);
        NotificationInstance notificationInstance = FrequentNotifications.Start("CrawlerReachedGoal");
        notificationInstance.AddParameter("CrawlerObject", base.gameObject);
        FrequentNotifications.Post(notificationInstance);
    }

    public bool GoalReached
    {
        get
        {
            return this.goalReached;
        }
    }

    public float PhysicalRadius
    {
        get
        {
            return this.unit.PhysicalRadius;
        }
    }

    public Vector3 PhysicalCenter
    {
        get
        {
            return this.unit.PhysicalCenter;
        }
    }

    public bool IsDead
    {
        get
        {
            return this.life.IsDead;
        }
    }

    public void TakeDamage(int damage)
    {
        this.life.TakeDamage(damage);
    }

    public void AddStatusEffect(UnitStatusEffect effect)
    {
        this.unit.AddStatusEffect(effect);
    }

    public UnitStatusEffect GetStatusEffect(string name)
    {
        return this.unit.GetStatusEffect(name);
    }

    public bool IsFlying()
    {
        return this.unit.UnitData.Type == UnitType.FLYING_CRAWLER;
    }

    public Transform ViewCenterTransform
    {
        get
        {
            return this.unit.ViewCenterTransform;
        }
    }

    public Unit CachedUnit
    {
        get
        {
            return this.unit;
        }
    }

    public PathCrawler PathCrawler
    {
        get
        {
            return this.pathCrawler;
        }
    }
}
