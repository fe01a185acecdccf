using UnityEngine;

namespace Common.Fsm.Action {
    /// <summary>Fades a tk2d text mesh's alpha over a duration, then sends the finish event if one is set.</summary>
    public class FadeTk2dTextMeshAction : FadeAlphaAction {
        private tk2dTextMesh textMesh;

        public FadeTk2dTextMeshAction(FsmState owner, string timeReferenceName) : base(owner, timeReferenceName) {
        }

        public void Init(tk2dTextMesh textMesh, float alphaFrom, float alphaTo, float duration, string finishEvent = null) {
            this.textMesh = textMesh;
            Init(alphaFrom, alphaTo, duration, finishEvent);
        }

        protected override void SetAlpha(float alpha) {
            Color color = textMesh.color;
            color.a = alpha;
            textMesh.color = color;
            textMesh.Commit();
        }
    }
}
