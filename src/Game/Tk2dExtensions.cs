using Common;
using UnityEngine;

namespace Game {
    public static class Tk2dExtensions {
        /// <summary>
        ///     Set text that will be displayed by the textMesh.
        ///     Unlike setting textMesh.text, this directly sets textMesh.maxChars to the size of the new text, thus shrinks or
        ///     expands the text mesh to fit the text.
        /// </summary>
        public static void SetText(this tk2dTextMesh textMesh, string text) {
            textMesh.text = text;
            // An empty text gives maxChars 0. Commit runs after both fields are set, so the mesh
            // is rebuilt once.
            textMesh.maxChars = text.Length;
            textMesh.Commit();
        }

        /// <summary>
        /// Changes only the alpha and keeps the sprite's RGB.
        /// </summary>
        public static void SetAlpha(this tk2dBaseSprite sprite, float alpha) {
            Color color = sprite.color;
            color.a = alpha;
            sprite.color = color;
        }
    }
}
