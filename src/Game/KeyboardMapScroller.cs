/*
 * Pans the map camera with WASD or the arrow keys. On each input call from the required
 * TouchInputProcessor, the pan target moves by scrollVelocity units per second on each axis. The
 * speed is scaled by the delta time of a time reference fetched from the pool by name. The camera
 * panning is updated only when some axis actually moved.
 */
using UnityEngine;
using Common.Time;

namespace Game
{
    [RequireComponent(typeof(TouchInputProcessor))]
    public class KeyboardMapScroller : MonoBehaviour
    {
        [SerializeField]
        private CameraPanning cameraPanning;

        [SerializeField]
        private string timeReferenceName;
        private TimeReference timeReference;

        [SerializeField]
        private float scrollVelocity = 4.0f;

        private void Awake()
        {
            Assertion.AssertNotNull(cameraPanning);
            Assertion.AssertNotEmpty(timeReferenceName);

            timeReference = TimeReferencePool.GetInstance().Get(timeReferenceName);

            TouchInputProcessor touchProcessor = GetComponent<TouchInputProcessor>();
            touchProcessor.SetTouchInputDelegate(ProcessInput);
        }

        private void ProcessInput()
        {
            Vector3 position = cameraPanning.PanTarget.position;
            position.x += ComputeXDisplacement();
            // The axes are independent, so a diagonal key pair moves at full velocity on both
            // axes, about 1.41 times faster overall.
            position.y += ComputeYDisplacement();
            // Without a key the camera is left where it is.
            if (position == cameraPanning.PanTarget.position)
            {
                return;
            }
            cameraPanning.UpdatePosition(position);
        }

        private float ComputeYDisplacement()
        {
            int direction = 0;

            // Up and down held together add and subtract to 0, and the axis stays put.
            if (UnityEngine.Input.GetKey(KeyCode.W) || UnityEngine.Input.GetKey(KeyCode.UpArrow))
            {
                ++direction;
            }

            if (UnityEngine.Input.GetKey(KeyCode.S) || UnityEngine.Input.GetKey(KeyCode.DownArrow))
            {
                --direction;
            }

            if (direction == 0)
            {
                return 0;
            }

            // For example, a velocity of 4 with a delta time of 0.02 s gives 0.08 units up for
            // this call.
            float displacement = timeReference.DeltaTime * (scrollVelocity * direction);
            return displacement;
        }

        private float ComputeXDisplacement()
        {
            int direction = 0;

            if (UnityEngine.Input.GetKey(KeyCode.D) || UnityEngine.Input.GetKey(KeyCode.RightArrow))
            {
                ++direction;
            }

            // Left subtracts, so D with A, or Right with Left, cancels out.
            if (UnityEngine.Input.GetKey(KeyCode.A) || UnityEngine.Input.GetKey(KeyCode.LeftArrow))
            {
                --direction;
            }

            if (direction == 0)
            {
                return 0;
            }

            float displacement = timeReference.DeltaTime * (scrollVelocity * direction);
            return displacement;
        }
    }
}
