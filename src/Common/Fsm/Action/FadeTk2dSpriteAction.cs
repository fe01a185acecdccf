using UnityEngine;

namespace Common.Fsm.Action {
    /// <summary>Fades a tk2d sprite's alpha over a duration, then sends the finish event if one is set.</summary>
    public class FadeTk2dSpriteAction : FadeAlphaAction {
        private tk2dBaseSprite sprite;

        public FadeTk2dSpriteAction(FsmState owner, string timeReferenceName) : base(owner, timeReferenceName) {
        }

        public void Init(tk2dBaseSprite sprite, float alphaFrom, float alphaTo, float duration, string finishEvent = null) {
            this.sprite = sprite;
            Init(alphaFrom, alphaTo, duration, finishEvent);
        }

        protected override void SetAlpha(float alpha) {
            Color color = sprite.color;
            color.a = alpha;
            sprite.color = color;
        }
    }
}
