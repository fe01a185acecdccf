using Common.Fsm;
using Common.Fsm.Action;

using UnityEngine;

/// <summary>
/// Rally point indicator.
/// </summary>
public class RallyPointIndicator : MonoBehaviour {
	//==============================
    // Constants
    //==============================
	/// <summary>
	/// The hidden state.
	/// </summary>
	private const string HIDDEN = "Hidden";
	
	/// <summary>
	/// The show event.
	/// </summary>
	private const string SHOW = "Show";
	
	/// <summary>
	/// The hide event.
	/// </summary>
	private const string HIDE = "Hide";
	
	/// <summary>
	/// The fade out event.
	/// </summary>
	private const string FADE_OUT = "FadeOut";
	
	/// <summary>
	/// The finished event.
	/// </summary>
	private const string FINISHED = "Finished";
	
	/// <summary>
	/// The fade duration.
	/// </summary>
	private const float FADE_DURATION = 0.75f;

	//==============================
    // Variables
    //==============================
	/// <summary>
	/// The view sprite.
	/// </summary>
	[SerializeField]
	private tk2dSprite view;

	/// <summary>
	/// The state machine.
	/// </summary>
	private Fsm fsm;
	
	//==============================
    // Unity interface
    //==============================
	/// <summary>
	/// Initializes this instance.
	/// </summary>
	private void Awake() {
		Assertion.AssertNotNull(view);
		
		PrepareFsm();
	}

	//==============================
    // Private methods
    //==============================
	/// <summary>
	/// Prepares the fsm.
	/// </summary>
	private void PrepareFsm() {
		fsm = new Fsm("RallyPointIndicator");

		// No DestructibleState since the states, actions and transitions are wrapped in the Fsm class.
		FsmState hidden = fsm.AddState(HIDDEN);
		FsmState shown = fsm.AddState("Shown");
		FsmState fadingOut = fsm.AddState("FadingOut");

		// Hidden hides the whole object.
		hidden.AddAction(new FsmDelegateAction(hidden, delegate(FsmState owner) {
		    Utils.HideObject(gameObject, true);
		}));
		
		shown.AddAction(new FsmDelegateAction(shown, delegate(FsmState owner) {
			// Showing resets the colour to opaque white, because a finished fade leaves alpha at
			// 0.
			view.color = Color.white;
			Utils.ShowObject(gameObject, true);
		}));

		FadeTk2dSpriteAction fadeAction = new FadeTk2dSpriteAction(fadingOut, "WorldTime");
		// The fade goes from alpha 1 to 0 over 0.75 seconds on world time, then raises Finished,
		// which returns to Hidden.
		fadeAction.Init(view, 1, 0, FADE_DURATION, FINISHED);
		fadingOut.AddAction(fadeAction);
		
		hidden.AddTransition(SHOW, shown);
		// FadingOut has no Hide transition. It leaves only through Finished or Show.
		shown.AddTransition(HIDE, hidden);
		shown.AddTransition(FADE_OUT, fadingOut);
		fadingOut.AddTransition(FINISHED, hidden);
		// Showing during a fade jumps back to Shown, which restores full opacity.
		fadingOut.AddTransition(SHOW, shown);

		fsm.Start(HIDDEN);
	}

	/// <summary>
	/// Updates this instance.
	/// </summary>
	private void Update() {
		fsm.Update();
	}
	
	//==============================
    // Public interface
    //==============================
	/// <summary>
	/// Shows this instance.
	/// </summary>
	public void Show() {
		fsm.SendEvent(SHOW);
	}
	
	/// <summary>
	/// Hides this instance.
	/// </summary>
	public void Hide() {
		fsm.SendEvent(HIDE);
	}

	/// <summary>
	/// Starts the fade out animation.
	/// </summary>
	public void StartFadeOut() {
		fsm.SendEvent(FADE_OUT);
	}
}
