using UnityEngine;

namespace Game.Unit
{
    /// <summary>
    /// Helper class to find a better target out of two possible target alternatives.
    /// 
    /// Comparison is based on different rules which check for example the attack range of the available CombatSessions.
    /// This class cache all necessary data to get a better comparison performance.
    /// 
    /// It uses multiple comparison functions, which compare the differences of two target alternatives.
    /// The result of a comparison says which target is better (e.g -1 - the second is better, +1 - the first is better, 0 equal)
    /// The main function (ResolveBetterSession) evaluate this result to get the better target alternative.
    /// </summary>
    public class DefenderTargetComparison
    {
        // Comparions functions should return one of these constants
        private const int EQUAL = 0;
        private const int A_IS_BETTER = 1;
        private const int B_IS_BETTER = -1;

        private readonly Defender defender;
        private readonly Transform transform;
        private readonly CompareFunction[] compareList;

        /// <summary>
        /// Caches all necessary data needed by the comparison functions
        /// </summary>
        public DefenderTargetComparison(Defender defender)
        {
            Assertion.AssertNotNull(defender);
            this.defender = defender;
            this.transform = defender.SelfTransform;
            // Array size must match the number of rules added below; a sixth rule without resizing
            // throws IndexOutOfRangeException.
            compareList = new CompareFunction[5];
            int index = 0;
            // Order of calls is important - this list defines what we want to know
            compareList[index++] = CompareByAttackType;
            compareList[index++] = CompareByBlockers;
            compareList[index++] = CompareByMeleeAttackers;
            compareList[index++] = CompareByAttackers;
            compareList[index++] = CompareByDistance;
        }

        /// <summary>
        /// Define a delegate function type for the comparison used below
        /// </summary>
        private delegate int CompareFunction(CombatSession a, CombatSession b);

        /// <summary>
        /// Ranged defenders prefer flying targets; equal when both or neither fly.
        /// </summary>
        private int CompareByAttackType(CombatSession a, CombatSession b)
        {
            // Melee defenders skip this rule entirely, so for them blockers are the first deciding
            // rule.
            if (!defender.IsRanged())
            {
                return EQUAL;
            }

            bool aIsBetter = a.Target.IsFlyingCrawler();
            bool bIsBetter = b.Target.IsFlyingCrawler();
            if (aIsBetter == bIsBetter)
            {
                return EQUAL;
            }
            if (aIsBetter)
            {
                return A_IS_BETTER;
            }
            return B_IS_BETTER;
        }

        /// <summary>
        /// A session with attacking melee blockers loses to one without; equal when both or neither
        /// have them.
        /// </summary>
        private int CompareByMeleeAttackers(CombatSession a, CombatSession b)
        {
            bool aHasMeleeAttackers = a.HasAttackingMeleeBlockers();
            bool bHasMeleeAttackers = b.HasAttackingMeleeBlockers();
            if (aHasMeleeAttackers == bHasMeleeAttackers)
            {
                return EQUAL;
            }
            if (aHasMeleeAttackers)
            {
                return B_IS_BETTER;
            }
            return A_IS_BETTER;
        }

        /// <summary>
        /// Prefers the target nobody blocks; only one session having blockers decides.
        /// </summary>
        private int CompareByBlockers(CombatSession a, CombatSession b)
        {
            bool aHasBlockers = a.HasBlockers();
            bool bHasBlockers = b.HasBlockers();
            if (aHasBlockers == bHasBlockers)
            {
                return EQUAL;
            }
            if (aHasBlockers)
            {
                return B_IS_BETTER;
            }
            return A_IS_BETTER;
        }

        /// <summary>
        /// Counts attackers of any kind, so it only decides cases the melee rule left equal.
        /// </summary>
        private int CompareByAttackers(CombatSession a, CombatSession b)
        {
            bool aHasAttackers = a.HasAttackingBlockers();
            bool bHasAttackers = b.HasAttackingBlockers();
            if (aHasAttackers == bHasAttackers)
            {
                return EQUAL;
            }
            if (aHasAttackers)
            {
                return B_IS_BETTER;
            }
            return A_IS_BETTER;
        }

        private int CompareByDistance(CombatSession a, CombatSession b)
        {
            // No sqrt, because we just need the correct ordering
            float distA = (a.Target.SelfTransform.position - this.transform.position).sqrMagnitude;
            float distB = (b.Target.SelfTransform.position - this.transform.position).sqrMagnitude;
            // Ties go to b: equal squared distances are never EQUAL, so this last rule always
            // decides and the loop in ResolveBetterSession never falls through.
            return distA < distB ? A_IS_BETTER : B_IS_BETTER;
        }

        /// <summary>
        /// Compare two CombatSessions and find the better one based on the defined rule functions in compareList
        /// </summary>
        public CombatSession ResolveBetterSession(CombatSession a, CombatSession b)
        {
            for (int i = 0; i < compareList.Length; i++)
            {
                // A rule returning any value other than the three constants matches no case and is
                // treated like EQUAL.
                int compare = compareList[i].Invoke(a, b);
                switch (compare)
                {
                    case A_IS_BETTER:
                        return a;
                    case B_IS_BETTER:
                        return b;
                    case EQUAL:
                        // else we can't decide, choose the next comparison function
                        break;
                }
            }
            // Only reachable if every rule returns EQUAL; callers then receive null.
            Assertion.Assert(false, "Can't resolve a better session. Check the comparison functions.");
            return null;
        }
    }
}
