/*
 * Default status effect that leaves attack rate, speed and damage unchanged and does nothing on
 * Start or Update, so subclasses override only what they alter; MarkAsFinished sets the finished
 * flag and Reset clears it.
 */
using UnityEngine;
using Game.StatusEffect;

public abstract class UnitStatusEffectAdapter : UnitStatusEffect {

	private readonly string name;
	private bool finished;

	public UnitStatusEffectAdapter(string name) {
		this.name = name;
	}

	public virtual void Reset() {
		this.finished = false;
	}

	public virtual string GetName() {
		return this.name;
	}

	public virtual float ResolveAttackRate(float rawAttackRate) {
		return rawAttackRate;
	}

	public virtual int ResolveSpeed(int rawSpeed) {
		return rawSpeed;
	}

	public virtual int ResolveDamage(int rawDamage) {
		return rawDamage;
	}

	public virtual void Start(GameObject unitGameObject) {
	}

	public virtual bool IsFinished() {
		return this.finished;
	}

	public virtual void MarkAsFinished() {
		this.finished = true;
	}

	public virtual void Update() {
	}
}
