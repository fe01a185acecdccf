using UnityEngine;

namespace Common.Fsm.Action {
    /// <summary>Fades a tk2d text mesh's alpha over a duration, then sends the finish event if one is set.</summary>
    public class FadeTk2dTextMeshAction : FsmActionAdapter {
        private readonly CountdownTimer timer;
        private tk2dTextMesh textMesh;
        private float alphaFrom;
        private float alphaTo;
        private float duration;
        private string finishEvent;

        public FadeTk2dTextMeshAction(FsmState owner, string timeReferenceName) : base(owner) {
            timer = new CountdownTimer(1, timeReferenceName);
        }

        public void Init(tk2dTextMesh textMesh, float alphaFrom, float alphaTo, float duration, string finishEvent = null) {
            this.textMesh = textMesh;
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
            Color color = textMesh.color;
            color.a = alpha;
            textMesh.color = color;
            textMesh.Commit();
        }
    }
}
