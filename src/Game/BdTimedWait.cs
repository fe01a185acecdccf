/*
 * Behavior Designer action that succeeds once a countdown of the given duration has run out. While
 * it waits it reports Running.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Game
{
    [TaskCategory("General")]
    public class BdTimedWait : Action
    {
        public SharedFloat duration;
        public SharedString timeReferenceName;
        private CountdownTimer timer;

        /// <summary>
        /// The timer is built only once, with the named time reference if one is given and with the
        /// default one if not. Duration must be non-negative.
        /// </summary>
        public override void OnAwake()
        {
            Assertion.Assert(duration.Value >= 0.0f);

            if (string.IsNullOrEmpty(timeReferenceName.Value))
            {
                timer = new CountdownTimer(duration.Value);
                return;
            }

            timer = new CountdownTimer(duration.Value, timeReferenceName.Value);
        }

        public override void OnStart()
        {
            // Reset on every start, so each new run of the task waits the full duration.
            timer.Reset();
        }

        public override TaskStatus OnUpdate()
        {
            timer.Update();
            if (timer.HasElapsed())
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }
    }
}
