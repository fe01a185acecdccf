/*
 * Makes a tk2d sprite pulse by driving its alpha through a three-state FSM. It starts in Hidden at
 * alpha 0. StartBlink switches to FadeIn (0 to 0.5), and each finished fade leads to the opposite
 * fade, so the sprite loops on a 0.2-second cycle timed on SystemTime. EndBlink goes from either
 * fade straight back to Hidden. Update must be called every frame for the fades to run.
 */
using Common.Fsm;
using Common.Fsm.Action;
using UnityEngine;

namespace Game
{
    public class BlinkTk2dSpriteFsm
    {
        private static readonly string STATE_HIDDEN = "Hidden";
        private static readonly string EVENT_START_BLINK = "StartBlink";
        private static readonly string EVENT_END_BLINK = "EndBlink";
        private static readonly string EVENT_FINISHED = "Finished";
        /// <summary>
        /// The sprite blinks up to half opacity, never fully opaque.
        /// </summary>
        private static readonly float MAX_ALPHA = 0.5f;
        private static readonly float FADE_DURATION = 0.1f;

        private tk2dSprite sprite;
        private Fsm fsm;

        public BlinkTk2dSpriteFsm(tk2dSprite sprite)
        {
            this.sprite = sprite;
            Assertion.AssertNotNull(sprite);
            fsm = new Fsm("BlinkTk2dSpriteFsm: " + sprite.gameObject.name);
            PrepareFsm();
        }

        private void PrepareFsm()
        {
            FsmState hiddenState = fsm.AddState(STATE_HIDDEN);
            FsmState fadeInState = fsm.AddState("FadeIn");
            FsmState fadeOutState = fsm.AddState("FadeOut");

            // Entering Hidden forces alpha to 0, so a blink ended mid-fade does not leave the
            // sprite partly visible.
            hiddenState.AddAction(new FsmDelegateAction(hiddenState, (owner) =>
            {
                Color spriteColor = sprite.color;
                spriteColor.a = 0.0f;
                sprite.color = spriteColor;
            }));

            FadeTk2dSpriteAction fadeInAction = new FadeTk2dSpriteAction(fadeInState, "SystemTime");
            fadeInAction.Init(sprite, 0f, MAX_ALPHA, FADE_DURATION, EVENT_FINISHED);
            fadeInState.AddAction(fadeInAction);

            FadeTk2dSpriteAction fadeOutAction = new FadeTk2dSpriteAction(fadeOutState, "SystemTime");
            fadeOutAction.Init(sprite, MAX_ALPHA, 0f, FADE_DURATION, EVENT_FINISHED);
            fadeOutState.AddAction(fadeOutAction);

            // StartBlink is only wired from Hidden, and EndBlink only from the two fade states.
            hiddenState.AddTransition(EVENT_START_BLINK, fadeInState);
            fadeInState.AddTransition(EVENT_FINISHED, fadeOutState);
            fadeInState.AddTransition(EVENT_END_BLINK, hiddenState);
            fadeOutState.AddTransition(EVENT_FINISHED, fadeInState);
            fadeOutState.AddTransition(EVENT_END_BLINK, hiddenState);

            // Started here, so Hidden's action runs at construction and the sprite is invisible
            // before any blink.
            fsm.Start(STATE_HIDDEN);
        }

        public void StartBlink()
        {
            fsm.SendEvent(EVENT_START_BLINK);
        }

        public void EndBlink()
        {
            fsm.SendEvent(EVENT_END_BLINK);
        }

        public void Update()
        {
            fsm.Update();
        }
    }
}
