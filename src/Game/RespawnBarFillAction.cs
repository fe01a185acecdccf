/*
 * Fills a bar from empty to full over a countdown, then sends a finish event to the state that
 * owns this action. Init must run before the state is entered, because it sets the bar, builds the
 * timer and stores the event name. OnEnter clears the bar and resets the timer. Each OnUpdate then
 * either moves the bar to the timer's ratio or finishes.
 */
using UnityEngine;
using Common.Fsm;

namespace Game
{
    public class RespawnBarFillAction : FsmActionAdapter
    {
        #region Properties

        RatioBar bar;

        CountdownTimer timer;

        string finishedEvent;

        #endregion

        public RespawnBarFillAction(FsmState owner)
            : base(owner)
        {
        }

        public void Init(RatioBar bar, float duration, string timeReferenceName, string finishedEvent)
        {
            this.bar = bar;

            timer = new CountdownTimer(duration, timeReferenceName);

            this.finishedEvent = finishedEvent;
        }

        #region FsmActionAdapter implementation

        override public void OnEnter()
        {
            bar.UpdateRatio(0.0f);
            bar.Show();

            timer.Reset();
        }

        override public void OnUpdate()
        {
            timer.Update();
            
            if (timer.HasElapsed())
            {
                Finish();
            }
            else
            {
                bar.UpdateRatio(timer.GetRatio());
            }
        }

        #endregion

        void Finish()
        {
            // The bar is set full on finish, whatever ratio the last update left it at.
            bar.UpdateRatio(1.0f);

            // If the event name is null or empty, the owning state stays in place after the bar is
            // full.
            if (!string.IsNullOrEmpty(finishedEvent))
            {
                GetOwner().SendEvent(finishedEvent);
            }
        }
    }
}
