/*
 * Positions a particle system and replays it. With a parent, the position is applied as a local
 * position under that parent; without one, it is a world position.
 */
using UnityEngine;

public class ParticleSystemEffect : Effect {

	[SerializeField]
	private ParticleSystem particleSystem;

	public override void Init(Vector3 position, Transform parent) {
		// Moves the effect 0.05 lower in z before placing it.
		position.z += -0.05f;

		if (parent == null) {
			SelfTransform.position = position;
		} else {
			SelfTransform.parent = parent;
			SelfTransform.localPosition = position;
		}

		Assertion.AssertNotNull(particleSystem);
		// Stop and Clear before Play, so the system restarts empty rather than continuing its
		// previous particles.
		particleSystem.Stop();
		particleSystem.Clear();
		particleSystem.Play();
	}
}
