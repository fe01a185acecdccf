using Common.Fsm;
using Common.Fsm.Action;

using UnityEngine;

/// <summary>
/// View of the building. Contains sprites to fade and all the behavior to achieve this.
/// </summary>
public class BuildingView : BaseBehaviour {
	//==============================
    // Variables
    //==============================
	/// <summary>
	/// Reference to the sprites that consists of the geometry of the view.
	/// </summary>
	[SerializeField]
	private tk2dSprite[] sprites;
	
	/// <summary>
	/// Fsm to control fading of all sprites that consists of the view.
	/// </summary>
	private Fsm fadeFsm;
	
	/// <summary>
	/// The swarm item.
	/// </summary>
	private SwarmItem swarmItem;
	
	/// <summary>
	/// Initialization method.
	/// </summary>
	private void Awake() {
		// At least one sprite is required for fading.
		Assertion.Assert(sprites.Length > 0);
		
		swarmItem = GetComponent<SwarmItem>();
		Assertion.AssertNotNull(swarmItem);
	}
	
	//==============================
    // Private interface
    //==============================
	/// <summary>
	/// Prepares the fade FSM.
	/// </summary>
	private void PrepareFsm() {
		// The FSM is built lazily on the first Init. Init must run before the first Update, which
		// calls fadeFsm without a null check.
		fadeFsm = new Fsm(gameObject.name + " FadeFsm");
		
		// No DestructibleState since the states, actions and transitions are wrapped in the Fsm class.
		FsmState idle = fadeFsm.AddState(STATE_IDLE);
		FsmState fade = fadeFsm.AddState("Fade");
		FsmState kill = fadeFsm.AddState("Kill");
		
		// Entering Idle restores full alpha, so a reused view that faded out earlier shows again.
		idle.AddAction(new FsmDelegateAction(idle, delegate(FsmState owner) {
			// Ensures that all sprites are properly set in visible state.
			SetSpritesAlpha(1);
		}));
		
		// Each sprite gets its own fade from alpha 1 to 0 over 0.5 seconds on world time. Every
		// fade ends with the Finished event, which leads to Kill.
		foreach (tk2dSprite sprite in sprites) {
			FadeTk2dSpriteAction fadeAction = new FadeTk2dSpriteAction(fade, "WorldTime");
			fadeAction.Init(sprite, 1, 0, FADE_DURATION, EVENT_FINISHED);
			fade.AddAction(fadeAction);
		}
		
		kill.AddAction(new FsmDelegateAction(kill, delegate(FsmState owner) {
			// Kills swarm item so it goes back to its "parent collection swarm".
			swarmItem.Kill();
		}));
		
		idle.AddTransition(EVENT_START, fade);
		fade.AddTransition(EVENT_FINISHED, kill);
		
		fadeFsm.Start(STATE_IDLE);
	}
	
	//==============================
    // Public interface
    //==============================
	/// <summary>
	/// Inits the view state.
	/// </summary>
	public void Init() {
		if (fadeFsm == null) {
			PrepareFsm();
		}
		
		// Every Init restarts in Idle, so the view begins fully visible.
		fadeFsm.Start(STATE_IDLE);
	}
	
	/// <summary>
	/// Recover the building.
	/// </summary>
	public void Recover() {
		// Detaches the visibility item from the building.
		SelfTransform.parent = null;
		// Starts fade animation.
		fadeFsm.SendEvent(EVENT_START);
	}
	
	//==============================
	// Private methods
	//==============================
	/// <summary>
	/// Sets the sprites alpha.
	/// </summary>
	/// <param name="alpha">Alpha.</param>
	private void SetSpritesAlpha(float alpha) {
		foreach (tk2dSprite sprite in sprites) {
			Color tmp = sprite.color;
			tmp.a = alpha;
			sprite.color = tmp;
		}
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update() {
		fadeFsm.Update();
	}
	
	/// <summary>
	/// Kill this instance.
	/// </summary>
	public void Kill() {
		// This removes the view immediately, with no fade.
		swarmItem.Kill();
	}
	
	/// <summary>
	/// The state idle.
	/// </summary>
	private static readonly string STATE_IDLE = "Idle";
	
	/// <summary>
	/// The event start.
	/// </summary>
	private static readonly string EVENT_START = "Start";
	
	/// <summary>
	/// The event finished.
	/// </summary>
	private static readonly string EVENT_FINISHED = "Finished";
	
	/// <summary>
	/// The duration of fade.
	/// </summary>
	private static readonly float FADE_DURATION = 0.5f; // In seconds.
}
