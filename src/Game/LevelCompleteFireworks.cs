/*
 * Plays one burst of a particle effect at a random spot after a short random delay. Fire activates
 * the object and moves a small state machine from Idle into a random wait. It then enters a state
 * that places the transform inside the configured rectangle, restarts the particles and returns to
 * Idle. Hide stops the particles and deactivates the object.
 */
using Common.Fsm;
using Common.Fsm.Action;
using UnityEngine;

namespace Game
{
	public class LevelCompleteFireworks : MonoBehaviour
	{
		private const string IDLE = "Idle";
		
		private const string FIRE = "Fire";

		private const string FINISHED = "Finished";

		[SerializeField]
		private ParticleSystem particleSystem;

		[SerializeField]
		private float minWaitTime = 0.1f;

		[SerializeField]
		private float maxWaitTime = 0.2f;

		[SerializeField]
		private Vector2 minPosition = new Vector3(-1f, -1f);

		[SerializeField]
		private Vector2 maxPosition = new Vector3(1f, 1f);
		
		private Fsm fsm;
		
		private Transform cachedTransform;
		
		private void Awake()
		{
			Assertion.AssertNotNull(particleSystem);
			
			cachedTransform = transform;
			
			PrepareFsm();
		}
		
		private void PrepareFsm()
		{
			fsm = new Fsm(name + ".LevelCompleteFireworks");
			
			FsmState idle = fsm.AddState(IDLE);
			FsmState randomWait = fsm.AddState("RandomWait");
			FsmState play = fsm.AddState("Play");
			
			{
				TimedWaitAction wait = new TimedWaitAction(randomWait, "SystemTime", FINISHED);
				// Added before the wait action so the random duration is set when the wait begins.
				// For example, min 0.1, max 0.2 and Random.value 0.5 give 0.15 seconds.
				randomWait.AddAction(new FsmDelegateAction(randomWait, delegate(FsmState owner)
				{
					float waitTime = Mathf.Lerp(minWaitTime, maxWaitTime, Random.value);
					wait.Init(waitTime);
				}));
				randomWait.AddAction(wait);
			}
			
			play.AddAction(new FsmDelegateAction(
				play,
				delegate(FsmState owner)
			{
				Vector3 position = VectorUtils.ZERO;
				position.x = Mathf.Lerp(minPosition.x, maxPosition.x, Random.value);
				position.y = Mathf.Lerp(minPosition.y, maxPosition.y, Random.value);
				// z is fixed at -1; the rectangle bounds only x and y.
				position.z = -1;
				cachedTransform.position = position;
				
				// Clear before Play removes particles left over from an earlier burst.
				particleSystem.Clear();
				particleSystem.Play();
				
				owner.SendEvent(FINISHED);
			}));
			
			idle.AddTransition(FIRE, randomWait);
			randomWait.AddTransition(FINISHED, play);
			play.AddTransition(FINISHED, idle);
			
			fsm.Start(IDLE);
		}
		
		private void Update()
		{
			fsm.Update();
		}

		public void Fire()
		{
			// The object is activated first because Update, and with it the state machine, runs
			// only while the object is active.
			gameObject.SetActive(true);
			fsm.SendEvent(FIRE);
		}
		
		public void Hide()
		{
			particleSystem.Stop();
			gameObject.SetActive(false);
		}
	}
}
