/*
 * Shows a number at a world position and scales it up from 1 to targetScalarScale through a
 * one-state FSM that Update advances. Init can run again on the same object: the TimedKill lookup
 * and the FSM are created only once, while text, position, timer and FSM state are reset on every
 * call.
 */
using UnityEngine;

using Common.Fsm;
using Common.Fsm.Action;
using Game;

public class AcquiredResourceView : BaseBehaviour {
	private const string INITIAL_SCALE = "InitialScale";
	private const string FINISHED = "Finished";

	[SerializeField]
	private tk2dTextMesh valueText;

	[SerializeField]
	private float targetScalarScale = 1.5f;

	private TimedKill timedKill;
	private Fsm fsm;
	
	public void Init(int resourceValue, Vector3 position) {
		// The caller's z is overridden so the view always draws on the world UI layer.
		position.z = ZLayers.WORLD_UI;
		SelfTransform.position = position;

		valueText.text = resourceValue.ToString();
		valueText.Commit();

		// TimedKill must be cached before PrepareFsm runs, because the scale duration is read from
		// it.
		if(this.timedKill == null) {
			this.timedKill = GetComponent<TimedKill>();
			Assertion.AssertNotNull(this.timedKill);
		}
		this.timedKill.Reset();

		if(this.fsm == null) {
			PrepareFsm();
		}

		fsm.Start(INITIAL_SCALE);
	}

	private void PrepareFsm() {
		fsm = new Fsm(this.gameObject.name + ".AcquiredResourceView");

		FsmState scaleInState = fsm.AddState(INITIAL_SCALE);

		Vector3 targetScale = new Vector3(this.targetScalarScale, this.targetScalarScale, this.targetScalarScale);
		// The scale-in takes half the kill time; for example, Duration 2 gives a 1 second scale
		// from 1 to 1.5.
		float duration = timedKill.Duration * 0.5f;
		ScaleAction scaleInAction = new ScaleAction(scaleInState, "WorldTime");
		scaleInAction.Init(this.transform, VectorUtils.ONE, targetScale, duration);
		scaleInState.AddAction(scaleInAction);
	}

	private void Update() {
		if(fsm != null) {
			fsm.Update();
		}
	}
}
