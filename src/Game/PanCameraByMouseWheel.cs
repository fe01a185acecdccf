/*
 * Pans the camera vertically from the mouse wheel, with momentum. A wheel movement sets a velocity
 * proportional to the scroll amount and a deceleration of the opposite sign; each run of the
 * delegate registered with TouchInputProcessor then moves the pan target's y by velocity times the
 * named time reference's delta time and reduces the velocity, resetting velocity and deceleration
 * once the velocity reaches or crosses zero.
 */
using Common;
using UnityEngine;

namespace Game
{
	[RequireComponent(typeof(TouchInputProcessor))]
	public class PanCameraByMouseWheel : MonoBehaviour
	{
		private const string SCROLL_WHEEL_AXIS = "Mouse ScrollWheel";

		[SerializeField]
		private CameraPanning cameraPanning;

		[SerializeField]
		private string timeReferenceName;

		[SerializeField]
		private float panVelocity = 4f;

		[SerializeField]
		private float deceleration = 16f;

		private Common.Time.TimeReference timeReference;
		private float currentVelocity;
		private float currentDeceleration;

		private void Awake()
		{
			Assertion.AssertNotNull(this.cameraPanning);
			Assertion.AssertNotEmpty(this.timeReferenceName);

			this.timeReference = Common.Time.TimeReferencePool.GetInstance().Get(this.timeReferenceName);

			var touchInputProcessor = this.GetComponent<TouchInputProcessor>();
			touchInputProcessor.SetTouchInputDelegate(this.ProcessInput);
		}

		private void ProcessInput()
		{
			var scrollAmount = UnityEngine.Input.GetAxis(SCROLL_WHEEL_AXIS);
			if (!Comparison.TolerantEquals(scrollAmount, 0f))
			{
				// Example: panVelocity 4 and scroll 0.1 give velocity 0.4 with deceleration -16
				// per second, so panning stops after 0.025 seconds.
				this.currentVelocity = this.panVelocity * scrollAmount;
				if (scrollAmount > 0f)
				{
					this.currentDeceleration = -this.deceleration;
				}
				else
				{
					this.currentDeceleration = this.deceleration;
				}
			}

			// At rest the camera is left where it is.
			if (Comparison.TolerantEquals(this.currentVelocity, 0f))
			{
				return;
			}

			var position = this.cameraPanning.PanTarget.position;
			position.y += this.timeReference.DeltaTime * this.currentVelocity;
			this.cameraPanning.UpdatePosition(position);

			// Recorded before deceleration so an overshoot past zero is clamped to rest instead of
			// reversing the pan direction.
			var wasPanningUp = this.currentVelocity > 0f;
			this.currentVelocity += this.timeReference.DeltaTime * this.currentDeceleration;
			if (Comparison.TolerantEquals(this.currentVelocity, 0f))
			{
				this.currentDeceleration = 0f;
			}
			else
			{
				if (wasPanningUp)
				{
					if (this.currentVelocity < 0f)
					{
						this.currentDeceleration = 0f;
						this.currentVelocity = 0f;
					}
				}
				else if (this.currentVelocity > 0f)
				{
					this.currentDeceleration = 0f;
					this.currentVelocity = 0f;
				}
			}
		}
	}
}
