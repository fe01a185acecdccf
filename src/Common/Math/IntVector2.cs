/*
 * A pair of int coordinates that compares and hashes by value.
 */
namespace Common.Math {
    /// <summary>A mutable pair of ints (tile coordinates) with value equality.</summary>
    public class IntVector2 {
        /// <summary>
        /// One shared instance; calling Set or writing x or y on it changes ZERO for every user.
        /// </summary>
        public static readonly IntVector2 ZERO = new IntVector2();

        public int x;
        public int y;

        public IntVector2() {
        }

        public IntVector2(int x, int y) {
            this.x = x;
            this.y = y;
        }

        public void Set(IntVector2 other) {
            x = other.x;
            y = other.y;
        }

        /// <summary>
        /// Value equality lets instances serve as dictionary keys, but changing x or y after
        /// insertion breaks lookup.
        /// </summary>
        public override bool Equals(object obj) {
            IntVector2 other = obj as IntVector2;
            return other != null && other.x == x && other.y == y;
        }

        public override int GetHashCode() {
            // Large multipliers spread the coordinates before the XOR; products that overflow wrap
            // in the default unchecked context.
            return x * 73856093 ^ y * 19349663;
        }

        public override string ToString() {
            return "(" + x + ", " + y + ")";
        }
    }
}
