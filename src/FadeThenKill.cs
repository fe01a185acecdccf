/*
 * Fades a tk2dSprite from alpha 1 to 0 over fadeDuration on world time, then kills the sibling
 * SwarmItem. A two-state Fsm, advanced from Update, drives this. Init builds the Fsm on its first
 * call and restarts it at the fading state on every call.
 */
using UnityEngine;

using Common.Fsm;
using Common.Debug;
using Common.Fsm.Action;

[RequireComponent(typeof(SwarmItem))]
public class FadeThenKill : MonoBehaviour {

	private const string FADING = "Fading";

	private const string FINISHED = "Finished";

	[SerializeField]
	private tk2dSprite sprite;

	[SerializeField]
	private float fadeDuration;

	private SwarmItem swarmItem;

	private Fsm fsm;

	private void Awake() {
		swarmItem = GetComponent<SwarmItem>();
		Assertion.AssertNotNull(swarmItem);
	}

	/// <summary>
	/// Init must run before the first Update, because Update uses fsm without a null check.
	/// </summary>
	public void Init() {
		if (fsm == null) {
			PrepareFsm ();
		}
		fsm.Start(FADING);
	}
	
	private void PrepareFsm() {
		fsm = new Fsm ("FadeThenKill");

		FsmState fadingState = fsm.AddState(FADING);
		FsmState killState = fsm.AddState("Kill");

		FadeTk2dSpriteAction fade = new FadeTk2dSpriteAction(fadingState, "WorldTime");
		fade.Init(sprite, 1, 0, fadeDuration, FINISHED);
		fadingState.AddAction(fade);

		killState.AddAction(
			new FsmDelegateAction(killState, delegate(FsmState owner) {
				swarmItem.Kill ();
			}));

		// The fade action raises FINISHED when it ends, and this transition moves the Fsm to the
		// Kill state.
		fadingState.AddTransition(FINISHED, killState);
	}

	private void Update() {
		fsm.Update ();
	}
}
