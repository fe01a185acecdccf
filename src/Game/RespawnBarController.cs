/*
 * Shows a bar that fills over a set duration and then hides it, using a two-state machine. Awake
 * checks the serialized bar and duration, builds the machine and hides the bar. Play starts the
 * machine in the fill state, and Update ticks it each frame. The machine leaves fill for hide
 * either when the fill action sends the finished event or when Stop sends the stop event.
 */
using UnityEngine;
using Common.Fsm;

namespace Game
{
    public class RespawnBarController : MonoBehaviour
    {
        #region Constants

        const string FILL = "Fill";

        const string FINISHED = "Finished";
        const string STOP = "Stop";
        
        #endregion

        #region Serialized variables

        [SerializeField]
        RatioBar bar;

        [SerializeField]
        float duration;

        #endregion

        #region Properties

        Fsm fsm;
        CountdownTimer timer;

        #endregion

        void Awake()
        {
            // Check serialized variables.
            
            Assertion.AssertNotNull(bar);

            // A zero or negative duration is rejected because the fill action's countdown timer is
            // built from it.
            Assertion.Assert(duration > 0.0f);

            PrepareFsm();

            bar.Hide();
        }
        
        void PrepareFsm()
        {
            fsm = new Fsm(gameObject.name + ".RespawnBarController");
            
            FsmState fill = fsm.AddState(FILL);

            FsmState hide = fsm.AddState("Hide");
            
            // Add actions.
            
            RespawnBarFillAction fillAction = new RespawnBarFillAction(fill);
            fillAction.Init(bar, duration, "WorldTime", FINISHED);
            fill.AddAction(fillAction);
            
            hide.AddAction(new FsmDelegateAction(hide, delegate { bar.Hide(); }));
            
            // Add transitions.
            
            fill.AddTransition(FINISHED, hide);
            // Hide has no outgoing transitions, so the only way to fill again is for Play to
            // restart the machine in the fill state.
            fill.AddTransition(STOP, hide);
        }

        #region Actions

        public void Play()
        {
            fsm.Start(FILL);
        }

        public void Stop()
        {
            // The stop event is sent only once the machine has a current state, so calling Stop
            // before Play does nothing.
            if (fsm.GetCurrentState() != null)
            {
                fsm.SendEvent(STOP);
            }
        }

        #endregion

        void Update()
        {
            fsm.Update();
        }
    }
}
