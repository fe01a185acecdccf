/*
 * Creates world and system time references in the shared pool and controls the world reference's
 * scale, which also affects the global time scale. PauseWorld sets the reference's scale to zero
 * but keeps worldTimeScale, so ResumeWorld restores the last scale that was set. A
 * "SetWorldTimeScale" notification carrying a "TimeScale" parameter also sets it.
 */
using UnityEngine;
using Common.Notification;
using Common.Time;

public class TimeReferenceManager : MonoBehaviour, NotificationHandler
{
	public const string WORLD_TIME = "WorldTime";
	public const string SYSTEM_TIME = "SystemTime";
	
	private TimeReferencePool pool;

	[SerializeField]
	private float defaultTimeScale = 1;
	
	[SerializeField]
	private float worldTimeScale;
	private TimeReference worldTimeReference;

	private void Awake ()
	{
		// The world scale starts from the configured default.
		worldTimeScale = defaultTimeScale;
		
		pool = TimeReferencePool.GetInstance ();
		
		worldTimeReference = pool.Add ( WORLD_TIME );
		worldTimeReference.AffectsGlobalTimeScale = true;
		worldTimeReference.TimeScale = worldTimeScale;
		pool.Add ( SYSTEM_TIME );
		
		NotificationSystem.GetInstance ().AddHandler ( this );
	}
	
	private void OnDestroy ()
	{
		// Removes the handler added in Awake.
		NotificationSystem.GetInstance ().RemoveHandler ( this );
	}

	public void PauseWorld ()
	{
		// The stored scale is untouched, so after a pause at 2, ResumeWorld brings back 2.
		worldTimeReference.TimeScale = 0;
	}

	public void ResumeWorld ()
	{
		worldTimeReference.TimeScale = worldTimeScale;
	}

	public void SetWorldTimeScale ( float timeScale )
	{
		worldTimeScale = timeScale;
		worldTimeReference.TimeScale = worldTimeScale;
	}
	
	public float WorldTimeScale
	{
		get
		{
			return worldTimeScale;
		}
	}
	
	public string GetNotificationHandlerId ()
	{
		return "TimeReferenceManager";
	}

	public void HandleNotification ( Notification notification )
	{
		switch ( notification.GetId () )
		{
		// Notifications with any other id are ignored.
		case "SetWorldTimeScale":
			float timeScale = notification.GetParameter < float > ( "TimeScale" );
			SetWorldTimeScale ( timeScale );
			break;
		}
	}
}
