/*
 * Tracks one target and the combatants fighting it. Combatants first register as blockers, and
 * only a registered blocker can be promoted to the attacking list. Only attacking combatants can
 * deal damage through AttackTarget. Both lists keep registration order, so the "first" queries
 * pick the earliest match. Init resets the session for reuse, and Kill clears both lists and ends
 * the object through its SwarmItem.
 */
using Common.Utils;
using UnityEngine;

[RequireComponent(typeof(SwarmItem))]
public class CombatSession : MonoBehaviour {
  [SerializeField] private Combat target;
  [SerializeField] private GameObject targetGameObject;
  private Life targetLife;
  private SwarmItem swarmItem;
  private SimpleList<Combat> blockerList = new SimpleList<Combat>();
  private SimpleList<Combat> attackingList = new SimpleList<Combat>();

  private void Awake() {
    swarmItem = GetComponent<SwarmItem>();
  }

	/// <summary>
	/// Must run before any other call, since the queries read target and targetLife; it also clears
	/// any lists left over from an earlier use of this object.
	/// </summary>
	public void Init(Combat target) {
    Assertion.AssertNotNull(target);
    this.target = target;
    targetGameObject = target.gameObject;
    targetLife = target.GetComponent<Life>();
    blockerList.Clear();
    attackingList.Clear();
  }

  public void RegisterBlocker(Combat blocker) {
    // Registering the target itself, a duplicate, or a blocker after the target's death is checked
    // only by assertions, not reported through a return value.
    Assertion.Assert(blocker != target, "A blocker cannot target itself.");
    Assertion.Assert(!blockerList.Contains(blocker), "The specified blocker is already in the blocker list.");
    Assertion.Assert(!IsTargetDead(), "Can't register blocker when target is already dead. Blocker: " + blocker.gameObject.name);
    blockerList.Add(blocker);
  }

  /// <summary>
  /// Unlike RegisterBlocker, this returns false instead of asserting when the blocker is
  /// unregistered, is the target, or the target is dead.
  /// </summary>
  public bool RegisterAsAttacking(Combat blocker) {
    if (!blockerList.Contains(blocker)) {
      return false;
    }
    if (blocker == target) { // The target is not allowed to attack itself.
      return false;
    }

    if (IsTargetDead()) { // If for some reason the target is now dead, you shouldn't be capable of registering attackers as such.
      return false;
    }
    attackingList.Add(blocker);
    return true;
  }

  /// <summary>
  /// Removes the combatant from both lists, so it can no longer deal damage through AttackTarget.
  /// </summary>
  public void RemoveBlocker(Combat blocker) {
    blockerList.Remove(blocker);
    attackingList.Remove(blocker);
  }

  /// <summary>
  /// Dead blockers stay listed until removed, so they are skipped: blockers [dead, alive] give
  /// true, [dead] gives false.
  /// </summary>
  public bool HasBlockers() {
    for (int i = 0; i < blockerList.Count; i++) {
      if (blockerList[i].IsAlive()) {
        return true;
      }
    }
    return false;
  }

  public bool HasAttackingBlockers() {
    for (int i = 0; i < attackingList.Count; i++) {
      if (attackingList[i].IsAlive()) {
        return true;
      }
    }
    return false;
  }

  public bool HasAttackingMeleeBlockers() {
    for (int i = 0; i < attackingList.Count; i++) {
      var blocker = attackingList[i];
      if (blocker.IsAlive() && blocker.IsMelee()) {
        return true;
      }
    }
    return false;
  }

  public bool HasAttackingRangedBlockers() {
    for (int i = 0; i < attackingList.Count; i++) {
      var blocker = attackingList[i];
      if (blocker.IsAlive() && blocker.IsRanged()) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Compares with the first entry even when that entry is dead, unlike GetFirstAttackingBlocker.
  /// </summary>
  public bool IsFirstAttackingBlocker(Combat blocker) {
    if (attackingList.Count == 0) {
      return false;
    }
    return attackingList[0] == blocker;
  }

  /// <summary>
  /// Finds the earliest melee attacker, alive or dead, and checks whether it is this combatant;
  /// with attackers [rangedA, meleeB, meleeC] only meleeB gets true.
  /// </summary>
  public bool IsFirstAttackingMeleeBlocker(Combat combatant) {
    if (!combatant.IsMelee()) {
      return false;
    }
    if (attackingList.Count == 0) {
      return false;
    }
    foreach (Combat attacker in attackingList) {
      if (attacker.IsMelee()) {
        return (attacker == combatant);
      }
    }
    return false;
  }

  public bool IsBlocker(Combat blocker) {
    return blockerList.Contains(blocker);
  }

  public bool IsAttackingBlocker(Combat blocker) {
    return attackingList.Contains(blocker);
  }

  /// <summary>
  /// The target is notified before the damage is applied.
  /// </summary>
  public bool AttackTarget(Combat attacker, int damage) {
    if (!attackingList.Contains(attacker)) {
      return false;
    }
    target.AttackedBy(attacker);
    targetLife.TakeDamage(damage);
    return true;
  }

  /// <summary>
  /// Unity's bool conversion of a GameObject is false once the object is destroyed, so a destroyed
  /// target counts as dead without its Life being read.
  /// </summary>
  public bool IsTargetDead() {
    if (targetGameObject) {
      return targetLife.IsDead;
    }
    return true; // Will return true if the game object was completely destroyed. Even life checks will not solve this.
  }

  // Properties
  public int BlockerCount {
    get {
      return blockerList.Count;
    }
  }

  public Combat Target {
    get {
      return target;
    }
  }

  public void Kill() {
    blockerList.Clear();
    attackingList.Clear();
    swarmItem.Kill();
  }

  /// <summary>
  /// With no living attacker the assertion fires and null is returned, so callers should check
  /// HasAttackingBlockers first; the melee and ranged getters below pair with their Has methods in
  /// the same way.
  /// </summary>
  public Combat GetFirstAttackingBlocker() {
    for (int i = 0; i < attackingList.Count; i++) {
      if (attackingList[i].IsAlive()) {
        return attackingList[i];
      }
    }
    Assertion.Assert(false, "There are no attacking attackers to the target.");
    return null;
  }

  public Combat GetFirstAttackingMeleeBlocker() {
    for (int i = 0; i < attackingList.Count; i++) {
      Combat blocker = attackingList[i];
      if (blocker.IsAlive() && blocker.IsMelee()) {
        return blocker;
      }
    }
    Assertion.Assert(false, "There are no attacking melee blockers to the target.");
    return null;
  }

  public Combat GetFirstAttackingRangedBlocker() {
    for (int i = 0; i < attackingList.Count; i++) {
      Combat blocker = attackingList[i];
      if (blocker.IsAlive() && blocker.IsRanged()) {
        return blocker;
      }
    }
    Assertion.Assert(false, "There are no attacking ranged blockers to the target.");
    return null;
  }
}
