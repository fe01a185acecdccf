/*
 * Kills the SwarmItem on the same object once a countdown ends. The countdown is measured against
 * a named time reference, world time by default. Reset restarts the countdown with the current
 * duration.
 */
using UnityEngine;
using Common.Time;

[RequireComponent ( typeof ( SwarmItem ) )]
public class TimedKill : MonoBehaviour
{
	[SerializeField]
	private float duration;

	private CountdownTimer timer;

	private SwarmItem swarm;
	
	[SerializeField]
	private string timeReferenceName = TimeReferenceManager.WORLD_TIME;

	public void Init ( float duration )
	{
		this.duration = duration;
	}

	private void Awake ()
	{
		swarm = GetComponent< SwarmItem > ();
		
		// Falls back to the pool's default reference when no name is set.
		TimeReference timeReference = TimeReferencePool.GetInstance ().GetDefault ();
		if ( ! string.IsNullOrEmpty ( timeReferenceName ) )
		{
			timeReference = TimeReferencePool.GetInstance ().Get ( timeReferenceName );
		}
		// Reset later restarts the timer with the configured duration.
		timer = new CountdownTimer ( 1, timeReference );
	}

	public void Reset ()
	{
		timer.Reset ( duration );
	}

	private void Update ()
	{
		timer.Update ();
		if ( timer.HasElapsed () )
		{
			swarm.Kill ();
		}
	}

	public float Duration
	{
		get
		{
			return duration;
		}
	}
}
