/*
 * Places a particle burst at a random point on a circle of radius offsetRadius around the hit,
 * with a fixed depth, and plays it.
 */
using UnityEngine;

public class HitEffect : Effect {

	[SerializeField]
	private ParticleSystem particleSystem;

	[SerializeField]
	private float offsetRadius = 0.1f;

	public override void Init(Vector3 position, Transform parent) {
		float angle = Game.RandomGenerator.GetRandomRange(0, Mathf.PI * 2);
		Vector3 offset = new Vector3();
		offset.x = Mathf.Cos(angle) * offsetRadius;
		offset.y = Mathf.Sin(angle) * offsetRadius;
		// Example: with END_UNIT_Z of z0, the final z is always z0 minus 0.05, because position.z
		// cancels out. The parent argument is not used.
		offset.z = Game.ZLayers.END_UNIT_Z - 0.05f - position.z;
		SelfTransform.position = position + offset;
		Assertion.AssertNotNull(particleSystem);
		particleSystem.Play();
	}
}
