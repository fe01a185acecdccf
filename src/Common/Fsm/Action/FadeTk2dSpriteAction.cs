using UnityEngine;

namespace Common.Fsm.Action {
    /// <summary>Fades a tk2d sprite's alpha over a duration, then sends the finish event if one is set.</summary>
    public class FadeTk2dSpriteAction : FsmActionAdapter {
        private readonly CountdownTimer timer;
        private tk2dBaseSprite sprite;
        private float alphaFrom;
        private float alphaTo;
        private float duration;
        private string finishEvent;

        public FadeTk2dSpriteAction(FsmState owner, string timeReferenceName) : base(owner) {
            timer = new CountdownTimer(1, timeReferenceName);
        }

        public void Init(tk2dBaseSprite sprite, float alphaFrom, float alphaTo, float duration, string finishEvent = null) {
            this.sprite = sprite;
            this.alphaFrom = alphaFrom;
            this.alphaTo = alphaTo;
            this.duration = duration;
            this.finishEvent = finishEvent;
            timer.Reset(duration);
        }

        public override void OnEnter() {
            timer.Reset(duration);
            SetAlpha(alphaFrom);
        }

        public override void OnUpdate() {
            timer.Update();
            if (!timer.HasElapsed()) {
                SetAlpha(Mathf.Lerp(alphaFrom, alphaTo, timer.GetRatio()));
                return;
            }
            SetAlpha(alphaTo);
            if (!string.IsNullOrEmpty(finishEvent)) {
                GetOwner().SendEvent(finishEvent);
            }
        }

        private void SetAlpha(float alpha) {
            Color color = sprite.color;
            color.a = alpha;
            sprite.color = color;
        }
    }
}
