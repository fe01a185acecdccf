/*
 * The private constructor limits instances to UP, DOWN, LEFT and RIGHT, so comparisons use
 * reference identity.
 */
namespace Game {

    public class Direction {
        private Direction() { }

        public static readonly Direction UP     = new Direction();
        public static readonly Direction DOWN   = new Direction();
        public static readonly Direction LEFT   = new Direction();
        public static readonly Direction RIGHT  = new Direction();
    }

}
