/*
 * Runtime component for one unit, combining its UnitData, its view, its current level and the Life
 * component on the same object. Init must run first. QueryUpgrades has to run before ResetLife for
 * Lifegift to count toward max life. Damage, speed and attack rate are worked out on every call:
 * first from the current level data, then from the upgrade flags, then through each status effect
 * in the order it was added. Update advances the effects every frame and drops finished ones, and
 * both Die and Kill mark all effects finished first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Game;
using Common.Utils;
using Common.Notification;
using Common.Query;

public class Unit : BaseBehaviour {
  private const float LIFEGIFT_FACTOR = 1.25f;
  /// <summary>
  /// Converts speed points into movement speed: 10 points give 0.8.
  /// </summary>
  private const float SPEED_PER_POINT = 0.08f;

  private Game.Unit.UnitData unitData;
  private UnitView view;
  private int level;

  private Life life;
  private bool hasLifegift;
  private bool hasEmpower;
  private bool hasHaste;
  private bool hasFinesse;
  private SimpleList<Game.StatusEffect.UnitStatusEffect> effectList =
    new SimpleList<Game.StatusEffect.UnitStatusEffect>();
  private SimpleList<Game.StatusEffect.UnitStatusEffect> effectRemoveList =
    new SimpleList<Game.StatusEffect.UnitStatusEffect>();

  public void Init(Game.Unit.UnitData unitData, UnitView view) {
    this.unitData = unitData;
    this.view   = view;
    
    Assertion.AssertNotNull(this.view);
    level = 1;
    
    life = GetComponent<Life>();
    
    // Drops any effects still listed from before this Init without marking them finished.
    effectList.Clear();
    
    SetTilemapZPosition();
    Utils.ShowObject(gameObject, true);
  }

  /// <summary>
  /// Each upgrade is asked for with its own query, which UnitUpgradesManager answers. The answers
  /// are cached in the flags, so a later change in upgrades reaches this unit only if this method
  /// runs again.
  /// </summary>
  public void QueryUpgrades() {
    IQueryRequest lifegiftRequest = QuerySystem.Start("HasUnitUpgradeQ");
    lifegiftRequest.AddParameter("UnitId", unitData.Name);
    lifegiftRequest.AddParameter("UnitUpgradeId", "Lifegift");
    hasLifegift = QuerySystem.Complete<bool>();
    
    IQueryRequest empowerRequest = QuerySystem.Start("HasUnitUpgradeQ");
    empowerRequest.AddParameter("UnitId", unitData.Name);
    empowerRequest.AddParameter("UnitUpgradeId", "Empower");
    hasEmpower = QuerySystem.Complete<bool>();
    
    IQueryRequest hasteRequest = QuerySystem.Start("HasUnitUpgradeQ");
    hasteRequest.AddParameter("UnitId", unitData.Name);
    hasteRequest.AddParameter("UnitUpgradeId", "Haste");
    hasHaste = QuerySystem.Complete<bool>();
    
    IQueryRequest finesseRequest = QuerySystem.Start("HasUnitUpgradeQ");
    finesseRequest.AddParameter("UnitId", unitData.Name);
    finesseRequest.AddParameter("UnitUpgradeId", "Finesse");
    hasFinesse = QuerySystem.Complete<bool>();
  }

  public void ResetLife() {
    life.Init(ResolveMaxLife());
  }

  /// <summary>
  /// With Lifegift, a level life of 40 becomes 50.
  /// </summary>
  private int ResolveMaxLife() {
    if(hasLifegift) {
      return Game.UnitUpgradesResolver.ResolveUpgradedLife(LevelData.Life);
    }
    
    return LevelData.Life;
  }

  public void SetTilemapZPosition() {
    Vector3 position = SelfTransform.position;
    position.z = Game
      .ZLayers
      .ResolveUnitZ(SelfTileTransform);
    SelfTransform.position = position;
  }

  public Game.Unit.UnitData UnitData {
    get {
      return unitData;
    }
  }

  /// <summary>
  /// Only clears effects and posts notifications; returning the object is left to Kill.
  /// </summary>
  public void Die() {
    ClearStatusEffects();

    /*
     * Show VFX.
     */
    if(unitData.ShowDieVfx) {
      NotificationInstance notification =
        FrequentNotifications.Start("UnitDied");
      // The notification uses the view's center for x and y but the unit's own z.
      Vector3 position = view.Center;
      position.z       = transform.position.z;
      notification.AddParameter("Position", position);
      FrequentNotifications.Post(notification);
    }

    if(!string.IsNullOrEmpty(unitData.NotificationOnDeath)) {
      NotificationInstance notification =
        FrequentNotifications.Start(unitData.NotificationOnDeath);
      Vector3 position = view.Center;
      position.z       = transform.position.z;
      notification.AddParameter("Position", position);
      FrequentNotifications.Post(notification);
    }
  }

  public void Kill() {
    ClearStatusEffects();
    
    // Child objects that carry a SwarmItem are killed before the unit's own SwarmItem.
    foreach(Transform child in transform) {
      SwarmItem swarmItem = child.GetComponent<SwarmItem>();
      
      if(swarmItem != null) {
        swarmItem.Kill();
      }
    }
    
    GetComponent<SwarmItem>().Kill();
  }
  
  /// <summary>
  /// Marking an effect finished before clearing the list lets UnitStatusEffectPool return that
  /// instance to its parked list on its next Update.
  /// </summary>
  private void ClearStatusEffects() {
    for(int i = 0; i < effectList.Count; i++) {
      effectList[i].MarkAsFinished();
    }
    
    effectList.Clear();
  }

  public UnitView View {
    get {
      return view;
    }
  }

  public float PhysicalRadius {
    get {
      return view.PhysicalRadius;
    }
  }

  public Vector3 PhysicalCenter {
    get {
      return ViewCenterTransform.position;
    }
  }

  public Transform ViewCenterTransform {
    get {
      return view.CenterTransform;
    }
  }

  /// <summary>
  /// Keeps the same fraction of life across a level change, rounding up. The ratio is read before
  /// SetMaxHp changes it: at 30 of 40 HP (0.75), moving to a max of 60 sets 45.
  /// </summary>
  public void SetLevel(int level) {
    this.level = level;
    float ratio = life.Ratio;
    life.SetMaxHp(ResolveMaxLife());
    life.SetHp(Mathf.CeilToInt(ratio * life.MaxHp));
  }

  /// <summary>
  /// Looked up on every access, so it always follows the current level.
  /// </summary>
  public Game.Unit.UnitLevelData LevelData {
    get {
      return unitData.GetLevelData(level);
    }
  }

  /// <summary>
  /// Each effect receives the previous result in list order, so the order matters when effects mix
  /// multiplying and adding. For example, a base of 10 with Empower gives 13 before any effects
  /// apply.
  /// </summary>
  public int GetDamage() {
    int baseDamage = LevelData.Damage;
    
    if(hasEmpower) {
      baseDamage = Game.UnitUpgradesResolver.ResolveUpgradedDamage(LevelData.Damage);
    }

    for(int i = 0; i < effectList.Count; i++) {
      baseDamage = effectList[i].ResolveDamage(baseDamage);
    }

    return baseDamage;
  }

  /// <summary>
  /// Uses the full damage, including effects, times 1.5 and rounded up: 13 gives 19.5, which
  /// becomes 20.
  /// </summary>
  public int GetCriticalDamage() {
    return Mathf.CeilToInt(GetDamage() * 1.5f);
  }

  public float GetCriticalChance() {
    return LevelData.CriticalChance;
  }
  
  /// <summary>
  /// Speed in points: a base of 5 with Haste gives 7, effects then apply, and 7 points come out as
  /// 0.56.
  /// </summary>
  public float GetSpeed() {
    int baseSpeed = LevelData.Speed;
    
    if(hasHaste) {
      baseSpeed = Game.UnitUpgradesResolver.ResolveUpgradedMovespeed(LevelData.Speed);
    }
    
    for(int i = 0; i < effectList.Count; i++) {
      baseSpeed = effectList[i].ResolveSpeed(baseSpeed);
    }
    
    return baseSpeed * SPEED_PER_POINT;
  }

  public float GetAttackRate() {
    float attackRate = LevelData.AttackRate;
    
    if(hasFinesse) {
      attackRate = Game.UnitUpgradesResolver.ResolveUpgradedAttackRate(LevelData.AttackRate);
    }

    for(int i = 0; i < effectList.Count; i++) {
      attackRate = effectList[i].ResolveAttackRate(attackRate);
    }

    return attackRate;
  }

  /// <summary>
  /// The effect is started on this unit's game object before it is tracked, so the next Update
  /// advances an effect that is already running.
  /// </summary>
  public void AddStatusEffect(Game.StatusEffect.UnitStatusEffect effect) {
    effect.Start(gameObject);
    effectList.Add(effect);
  }

  /// <summary>
  /// Returns the first effect whose name matches, or null if none does; later effects with the same
  /// name are never returned.
  /// </summary>
  public Game.StatusEffect.UnitStatusEffect GetStatusEffect(string name) {
    Assertion.AssertNotEmpty(name);

    for(int i = effectList.Count, j = 0; j < i; j++) {
      if(name.Equals(effectList[j].GetName())) {
        return effectList[j];
      }
    }

    return null;
  }
  
  /// <summary>
  /// Removal takes two passes: finished effects are collected during the loop and removed
  /// afterwards, so effectList is not changed while it is being indexed.
  /// </summary>
  private void Update() {
    int count = effectList.Count;
    
    if(count == 0) {
      return;
    }

    for(int i = 0; i < count; i++) {
      Game.StatusEffect.UnitStatusEffect effect = effectList[i];
      effect.Update();

      if(effect.IsFinished()) {
        effectRemoveList.Add(effect);
      }
    }

    for(int i = 0; i < effectRemoveList.Count; i++) {
      effectList.Remove(effectRemoveList[i]);
    }

    effectRemoveList.Clear();
  }

  public bool IsDead {
    get {
      return life.IsDead;
    }
  }
  
  public void TakeDamage(int damage) {
    life.TakeDamage(damage);
  }
}
