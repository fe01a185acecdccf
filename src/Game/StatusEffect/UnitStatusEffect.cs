using UnityEngine;

namespace Game.StatusEffect {
    /// <summary>An effect on a unit that alters its speed, attack rate or damage until it is finished.</summary>
    public interface UnitStatusEffect {
        string GetName();
        float ResolveAttackRate(float rawAttackRate);
        int ResolveSpeed(int rawSpeed);
        int ResolveDamage(int rawDamage);
        void Start(GameObject unitGameObject);
        bool IsFinished();
        void MarkAsFinished();
        void Update();
    }
}
