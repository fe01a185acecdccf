/*
 * Drives the level-fail popup through a three-state machine: idle (hidden), fade-in, and buttons
 * shown. StartSequence and OnClose only send events to the machine, and Update advances it every
 * frame, so the fade progresses only while this component updates. The machine starts in Idle
 * during Awake, which hides the root, clears the sprite alpha and hides the buttons.
 */
using UnityEngine;

using Common.Fsm;
using Common.Fsm.Action;

namespace Game
{
	public class LevelFailView : MonoBehaviour
	{

		private static readonly string IDLE = "Idle";
		private static readonly string START = "Start";
		private static readonly string FINISHED = "Finished";
		private static readonly string CLOSED = "Closed";


		[SerializeField]
		private GameObject viewRoot;

		[SerializeField]
		private tk2dBaseSprite graphicSprite;

		[SerializeField]
		private float fadeDuration = 0.5f;

		[SerializeField]
        private GameObject[] buttons;

		/// <summary>
		/// Built in Awake by PrepareFsm; Update and the public methods assume it exists.
		/// </summary>
		private Fsm fsm;

		public GameObject Root { get { return this.viewRoot; } }

		private void Awake() {
			Assertion.AssertNotNull(this.viewRoot);
			Assertion.AssertNotNull(this.graphicSprite);
			Assertion.Assert(this.buttons.Length > 0);

			PrepareFsm();
		}

		private void PrepareFsm () {
			this.fsm = new Fsm("LevelFailView");

			// States
			FsmState stateIdle = this.fsm.AddState(IDLE);
			FsmState stateWaiting = this.fsm.AddState("FadeIn");
			FsmState stateButtonsOn = this.fsm.AddState("ShowButtons");

			stateIdle.AddAction(new FsmDelegateAction(stateIdle, (FsmState owner) => {
					this.viewRoot.SetActive(false);
					this.graphicSprite.SetAlpha(0.0f);
                    HideButtons();
				}));

			stateWaiting.AddAction(new FsmDelegateAction(stateWaiting, (FsmState owner) => {
					this.viewRoot.SetActive(true);
				}));
			// The fade raises FINISHED when it completes after fadeDuration, which is what moves
			// the machine on to showing the buttons.
			FadeTk2dSpriteAction fadeIn = new FadeTk2dSpriteAction(stateWaiting, "SystemTime");
			fadeIn.Init(this.graphicSprite, 0.0f, 1.0f, this.fadeDuration, FINISHED);
			stateWaiting.AddAction(fadeIn);

			stateButtonsOn.AddAction(new FsmDelegateAction(stateButtonsOn, (FsmState owner) => {
                    ShowButtons();
				}));

			// State Transitions
			stateIdle.AddTransition(START, stateWaiting);
			stateWaiting.AddTransition(FINISHED, stateButtonsOn);
			stateButtonsOn.AddTransition(CLOSED, stateIdle);

			// Start
			this.fsm.Start(IDLE);
		}

        private void HideButtons() {
            for(int i=0;i<this.buttons.Length;i++) {
                this.buttons[i].SetActive(false);
            }
        }

        private void ShowButtons() {
            for(int i=0;i<this.buttons.Length;i++) {
                this.buttons[i].SetActive(true);
            }
        }

		public void StartSequence() {
			this.fsm.SendEvent(START);
		}

		public void OnClose() {
			this.fsm.SendEvent(CLOSED);
		}

		private void Update() {
			this.fsm.Update();
		}

	}
}
