/*
 * A toggle between normal and double world speed, driven by a three-state machine. Taps from the
 * BoundedTapProcessor and ToggleTimeScale both send the same event: X1Start and X1 move to X2, and
 * X2 moves back to X1. Each state's action swaps the icon and background sprites and sets the
 * scale on the TimeReferenceManager. X1 and X2 also post a "PlayerTimeScale" notification, but
 * X1Start does not. The machine starts in X1Start when a "LevelLoaded" notification arrives.
 */
using UnityEngine;
using Common.Fsm;
using Common.Notification;

public class TimeScaler : MonoBehaviour, NotificationHandler
{
	private const string STATE_X1_START = "X1Start";

	private const string EVENT_TAPPED = "Tapped";

	private const string X1_ICON = "Timescale1";
	private const string X1_BACK = "PinkBgNormal";
	private const string X2_ICON = "Timescale2";
	private const string X2_BACK = "PinkBgHighlighted";

	[SerializeField]
	private TimeReferenceManager timeReferenceManager = null;

	[SerializeField]
	private tk2dSprite iconSprite = null;

	[SerializeField]
	private tk2dSprite backSprite = null;

	private Fsm fsm;
	
	private void Awake ()
	{
		Assertion.AssertNotNull ( timeReferenceManager );
		Assertion.AssertNotNull ( iconSprite );
		Assertion.AssertNotNull ( backSprite );

		NotificationSystem.GetInstance ().AddHandler ( this );

		PrepareFsm ();

		BoundedTapProcessor tapProcessor = GetComponent< BoundedTapProcessor > ();
		Assertion.AssertNotNull ( tapProcessor );
		// A BoundedTapProcessor on the same object is required.
		tapProcessor.AddOnTapRoutine ( () => {
			fsm.SendEvent ( EVENT_TAPPED );
		} );
	}

	public void ToggleTimeScale ()
	{
		fsm.SendEvent ( EVENT_TAPPED );
	}

	private void OnDestroy ()
	{
		NotificationSystem.GetInstance ().RemoveHandler ( this );
	}
	
	private void PrepareFsm ()
	{
		fsm = new Fsm ( "TimeScalerFsm" );
		
		FsmState s1Start = fsm.AddState ( STATE_X1_START );
		FsmState s1 = fsm.AddState ( "X1" );
		FsmState s2 = fsm.AddState ( "X2" );
		
		// Same as X1, but without the notification.
		s1Start.AddAction ( new FsmDelegateAction ( s1Start, ( FsmState owner ) => {
			UpdateViewToX1 ();
			timeReferenceManager.SetWorldTimeScale ( 1 );
		} ) );
		s1.AddAction ( new FsmDelegateAction ( s1, ( FsmState owner ) => {
			UpdateViewToX1 ();
			timeReferenceManager.SetWorldTimeScale ( 1 );
			NotifyTimeScale ( 1 );
		} ) );
		s2.AddAction ( new FsmDelegateAction ( s2, ( FsmState owner ) => {
			UpdateViewToX2 ();
			timeReferenceManager.SetWorldTimeScale ( 2 );
			NotifyTimeScale ( 2 );
		} ) );
		
		// No transition leads back into X1Start; after the first tap the toggling uses X1 and X2.
		s1Start.AddTransition ( EVENT_TAPPED, s2 );
		s1.AddTransition ( EVENT_TAPPED, s2 );
		s2.AddTransition ( EVENT_TAPPED, s1 );
	}
	
	private void UpdateViewToX1 ()
	{
		iconSprite.SetSprite ( X1_ICON );
		backSprite.SetSprite ( X1_BACK );
	}
	
	private void UpdateViewToX2 ()
	{
		iconSprite.SetSprite ( X2_ICON );
		backSprite.SetSprite ( X2_BACK );
	}

	private void NotifyTimeScale ( float timeScale )
	{
		// The notification carries the new scale under the "TimeScale" key.
		NotificationInstance notification = NotificationInstance.Borrow ( "PlayerTimeScale" );
		notification.AddParameter ( "TimeScale", timeScale );
		NotificationSystem.GetInstance ().Post ( notification );
	}

	public string GetNotificationHandlerId ()
	{
		return "TimeScaler";
	}

	public void HandleNotification ( Notification notification )
	{
		switch ( notification.GetId () )
		{
		case "LevelLoaded":
			// Each level load restarts the machine, which returns the view and world speed to 1x.
			fsm.Start ( STATE_X1_START );
			break;
		}
	}
}
