/*
 * Scans crawlers for a better target than the defender's current one and keeps the candidate in
 * Result; call Reset before each scan because the field persists between scans.
 */
using UnityEngine;
using Common.Fsm;
using Game;

namespace Game {
  public class ResolveMoreViableTargetProcessor : Common.Processor<Crawler> {
    private Crawler result;
    private readonly Defender defender;
    private CombatSystem combatSystem;

    public ResolveMoreViableTargetProcessor(Defender defender, CombatSystem combatSystem) {
      this.combatSystem = combatSystem;
      this.defender = defender;
    }

    public void Reset() {
      result = null;
    }

    /// <summary>
    /// Returns true only when it records a valid crawler that has no combat session yet. A crawler
    /// already in combat is recorded only if its session beats the defender's current one, and
    /// false is returned in that case and every other.
    /// </summary>
    public bool Process(Crawler crawler) {
      if (defender.Target.TargetCrawler == crawler) {
        return false;
      }

      if (!defender.IsValidForTarget(crawler, true)) {
        return false;
      }

      if (combatSystem.HasExistingSession(crawler.Combat)) {
        CombatSession crawlerCombatSession = combatSystem.Request(crawler.Combat);
        if (defender.IsBetterThanCurrent(crawlerCombatSession, defender.CurrentCombatSession)) {
          result = crawler;
        }
        return false;
      }

      result = crawler;
      return true;
    }

    public Crawler Result {
      get {
        return result;
      }
    }
  }
}
