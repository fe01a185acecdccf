/*
 * Behaviour-tree action that fades a tk2dSprite's alpha from one value to another over a set time.
 * Start reads the sprite and its current color, applies the starting alpha, and creates or resets
 * a countdown timer. Update advances the timer and interpolates alpha by its ratio until the time
 * elapses, and DoFinish then writes the end alpha. A zero fade time skips straight to the end
 * alpha.
 */
using BananaTree;
using Common;
using Common.Time;
using UnityEngine;

namespace Game {
    /// <summary>
    ///     Fades a tk2dSprite gameObject.
    /// </summary>
    [ActionGroup("Game.Tk2d")]
    public class FadeTk2dSprite : BntAction {
        public BntGameObject SpriteObject {get; set;}
        public BntFloat AlphaFrom {get; set;}
        public BntFloat AlphaTo {get; set;}
        public BntFloat FadeTime {get; set;}

        public BntString TimeReferenceName {get; set;}

        private tk2dSprite sprite;
        private CountdownTimer timer;
        private Color color;

        public override BntResult Start() {
            sprite = SpriteObject.Value.GetComponent<tk2dSprite>();
            Assertion.AssertNotNull(sprite);
            color = sprite.color;

            if (Comparison.TolerantEquals(FadeTime.Value, 0.0f)) {
                DoFinish();
                return BntResult.SUCCESS;
            }

            color.a = AlphaFrom.Value;
            sprite.color = color;

            // The timer is created once and reused on later runs of this action, with Reset
            // applying the current fade time.
            if (timer == null) {
                timer = new CountdownTimer(FadeTime.Value, TimeReferenceName.Value);
            } else {
                timer.Reset(FadeTime.Value);
            }

            return BntResult.RUNNING;
        }

        public override BntResult Update() {
            timer.Update();

            if (timer.HasElapsed()) {
                DoFinish();
                return BntResult.SUCCESS;
            }

            color.a = Mathf.Lerp(AlphaFrom.Value, AlphaTo.Value, timer.GetRatio());
            sprite.color = color;
            return BntResult.RUNNING;
        }

        public override BntResult FixedUpdate() {
            return BntResult.RUNNING;
        }

        private void DoFinish() {
            color.a = AlphaTo.Value;
            sprite.color = color;
        }
    }
}
