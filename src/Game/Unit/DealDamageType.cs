namespace Game.Unit {
    /// <summary>
    /// When a unit's damage lands: on its attack, or on the impact of what it fires (dealt by the damage handlers).
    /// </summary>
    public class DealDamageType {
        public static readonly DealDamageType ON_ATTACK = new DealDamageType("OnAttack");
        public static readonly DealDamageType ON_IMPACT = new DealDamageType("OnImpact");

        /// <summary>
        /// Matching is exact; an unknown string fails the assertion and returns null.
        /// </summary>
        public static DealDamageType Convert(string text) {
            if (ON_ATTACK.textRepresentation.Equals(text)) {
                return ON_ATTACK;
            } else if (ON_IMPACT.textRepresentation.Equals(text)) {
                return ON_IMPACT;
            }

            Assertion.Assert(false, "Can't identify the specified deal damage type string: " + text);
            return null;
        }

        private readonly string textRepresentation;

        private DealDamageType(string textRepresentation) {
            this.textRepresentation = textRepresentation;
        }
    }
}
