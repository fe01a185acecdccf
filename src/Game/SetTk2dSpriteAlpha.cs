/*
 * Behaviour-tree action that sets a tk2dSprite's alpha in one step. Start copies the color,
 * replaces only its alpha, writes it back and reports success.
 */
using BananaTree;
using Common;
using UnityEngine;

namespace Game {
    /// <summary>
    /// Sets the alpha of a tk2dSprite.
    /// </summary>
    [ActionGroup("Game.Tk2d")]
    public class SetTk2dSpriteAlpha : BntAction {
        public BntGameObject SpriteObject { get; set; }
        public BntFloat Alpha { get; set; }

        public override BntResult Start() {
            tk2dSprite sprite = SpriteObject.Value.GetComponent<tk2dSprite>();
            Assertion.AssertNotNull(sprite);
            Color color = sprite.color;
            color.a = Alpha.Value;
            sprite.color = color;
            return BntResult.SUCCESS;
        }

        /// <summary>
        /// Update and FixedUpdate also report success because all the work is done in Start.
        /// </summary>
        public override BntResult Update() {
            return BntResult.SUCCESS;
        }

        public override BntResult FixedUpdate() {
            return BntResult.SUCCESS;
        }
    }
}
