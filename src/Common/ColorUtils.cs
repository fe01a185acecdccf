/*
 * Shared colour constants and a constructor that takes 0 to 255 channels.
 */
using UnityEngine;

namespace Common {
    /// <summary>Common colours and a 0-255 colour constructor.</summary>
    public static class ColorUtils {
        public static readonly Color WHITE = new Color(1, 1, 1, 1);
        public static readonly Color BLACK = new Color(0, 0, 0, 1);

        public static Color NewColor(int r, int g, int b, int a) {
            // Each channel is divided by 255f, so 128 gives about 0.502; the float literal keeps
            // integer division from truncating to 0.
            return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
        }
    }
}
