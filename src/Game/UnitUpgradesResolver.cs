/*
 * Applies the four unit upgrades to base stats: life is scaled by 1.25, damage by 1.3, attack rate
 * by 1.4, and speed gets a flat bonus of 2 points.
 */
namespace Game {
  public static class UnitUpgradesResolver {
    private const float LIFEGIFT_FACTOR            = 1.25f;
    private const float EMPOWER_FACTOR             = 1.3f;
    private const int HASTE_BONUS                  = 2;
    private const float FINESSE_ATTACK_RATE_FACTOR = 1.4f;

    public static int ResolveUpgradedLife(int baseLife) {
      // The cast truncates: a base of 10 gives 12.5, which becomes 12.
      return (int)(baseLife * LIFEGIFT_FACTOR);
    }

    public static int ResolveUpgradedDamage(int baseDamage) {
      // Rounds up: a base of 10 gives 13, and a base of 7 gives 9.1, which becomes 10.
      return UnityEngine.Mathf.CeilToInt(
        baseDamage * EMPOWER_FACTOR);
    }
    
    public static int ResolveUpgradedMovespeed(int baseSpeed) {
      return baseSpeed + HASTE_BONUS;
    }
    
    public static float ResolveUpgradedAttackRate(float baseAttackRate) {
      return baseAttackRate * FINESSE_ATTACK_RATE_FACTOR;
    }
  }
}
