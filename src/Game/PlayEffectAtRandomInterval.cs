/*
 * Replays an Effect at this object's position after random delays between minIntervalTime and
 * maxIntervalTime, counted on world time.
 */
using UnityEngine;

namespace Game {

	public class PlayEffectAtRandomInterval : MonoBehaviour {

		[SerializeField]
		private float minIntervalTime = 1;

		[SerializeField]
		private float maxIntervalTime = 10;

		[SerializeField]
		private Effect effect;

		private Transform cachedTransform;
		private CountdownTimer timer;

		private void Awake() {
			Assertion.AssertNotNull(effect);
			Assertion.Assert(minIntervalTime > 0);
			Assertion.Assert(maxIntervalTime > 0 && Comparison.TolerantLesserThanOrEquals(minIntervalTime, maxIntervalTime));
			cachedTransform = this.transform;
			// The initial duration of 1 is replaced at once by the random duration that Restart
			// sets.
			timer = new CountdownTimer(1,"WorldTime");
			Restart();
		}

		private void Restart() {
			// The float overload includes both ends, so min 1 and max 10 give a delay anywhere
			// from 1 to 10.
			float time = Random.Range(minIntervalTime, maxIntervalTime);
			timer.Reset(time);
		 }

		private void Update() {
			timer.Update();
			if (timer.HasElapsed()) {
				// A null parent places the effect in world space.
				effect.Init(cachedTransform.position, null);
				Restart();
			}
		}
	}

}
