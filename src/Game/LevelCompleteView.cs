/*
 * Drives the level-complete popup as a timed sequence. StartSequence stores the star and shard
 * counts and starts the state machine. The view scales up from zero while the fireworks fire, each
 * earned star pops in one at a time with its effect, the shard total counts up from zero, and
 * finally the continue button appears. Continue is valid only once the button is showing. It
 * returns the machine to Idle, whose entry hides everything and resets the root scale for the next
 * run.
 */
using UnityEngine;
using Common.Fsm;
using Common.Fsm.Action;

namespace Game
{
	public class LevelCompleteView : MonoBehaviour
	{
		private const int MAX_STARS = 3;
		
		private const string IDLE = "Idle";

		private const string START = "Start";

		private const string FINISHED = "Finished";
		
		private const string SHOW_STAR = "ShowStar";
		
		private const string CONTINUE_PRESSED = "ContinuePressed";

		private const float VIEW_SCALE_DURATION = 0.5f;
		
		private const float STAR_SCALE_DURATION = 0.25f;
		
		/// <summary>
		/// Shards counted per second, so the count-up lasts shardCount / 112.5 seconds: 25 shards
		/// take about 0.22 s and 75 take about 0.67 s.
		/// </summary>
		private const float INCREMENT_SPEED = 112.5f;
		
		private static readonly Vector3 STAR_START_SCALE = new Vector3(1.5f, 1.5f, 1.5f);
		
		private const string SHARDS_PREFIX = "+";

		[SerializeField]
		private GameObject viewRoot;

		[SerializeField]
		private GameObject continueButton;

		[SerializeField]
		private tk2dBaseSprite[] starSprites;
		
		[SerializeField]
		private ParticleSystem[] starEffects;

		[SerializeField]
		private GameObject softCurrencyView;
		
		[SerializeField]
		private tk2dTextMesh softCurrencyTextMesh;
		
		[SerializeField]
		private LevelCompleteFireworks[] fireworks;
		
		private Fsm fsm;
		
		private int starCount;
		
		private int shardCount;
		
		private int shownStarCount;
		
		/// <summary>
		/// Kept as a field so Continue can assert that the machine is waiting on the button.
		/// </summary>
		private FsmState showContinueButton;
		
		private void Awake()
		{
			Assertion.AssertNotNull(viewRoot);
			Assertion.AssertNotNull(continueButton);
			// Exactly MAX_STARS sprites and effects are required, because the star loop indexes
			// them by shownStarCount - 1; starCount is expected to be at most MAX_STARS.
			Assertion.Assert(starSprites.Length == MAX_STARS);
			Assertion.Assert(starEffects.Length == MAX_STARS);
			Assertion.AssertNotNull(softCurrencyView);
			Assertion.AssertNotNull(softCurrencyTextMesh);
			Assertion.Assert(fireworks.Length > 0);
			
			PrepareFsm();
		}
		
		private void PrepareFsm()
		{
			fsm = new Fsm("LevelCompleteView");
			
			FsmState idle = fsm.AddState(IDLE);
			FsmState scaleGraphic = fsm.AddState("ScaleGraphic");
			FsmState checkShownStars = fsm.AddState("CheckShownStars");
			FsmState showStar = fsm.AddState(SHOW_STAR);
			FsmState showShards = fsm.AddState("ShowShards");
			showContinueButton = fsm.AddState("ShowContinueButton");
			
			idle.AddAction(new FsmDelegateAction(
				idle,
				delegate(FsmState owner)
				{
					// Hiding on Idle entry covers both the initial start and the return after
					// Continue.
					Hide();
				}));
			
			scaleGraphic.AddAction(new FsmDelegateAction(
				scaleGraphic,
				delegate(FsmState owner)
				{
					viewRoot.SetActive(true);
					FireFireworks();
				}));
			ScaleAction scale = new ScaleAction(scaleGraphic, "SystemTime");
			// Scales the root from zero to one over 0.5 seconds; its FINISHED leads into the star
			// loop.
			scale.Init(viewRoot.transform, VectorUtils.ZERO, VectorUtils.ONE, VIEW_SCALE_DURATION, FINISHED);
			scaleGraphic.AddAction(scale);
			
			checkShownStars.AddAction(new FsmDelegateAction(checkShownStars, DoCheckShownStars));
			
			// show star sequence
			ScaleAction starScale = new ScaleAction(showStar, "SystemTime");
			FadeTk2dSpriteAction starFade = new FadeTk2dSpriteAction(showStar, "SystemTime");
			showStar.AddAction(new FsmDelegateAction(
				showStar,
				delegate(FsmState owner)
			{
				// DoCheckShownStars has already incremented shownStarCount, so the first star uses
				// index 0.
				tk2dBaseSprite star = starSprites[shownStarCount - 1];
				star.gameObject.SetActive(true);
				// The scale has no finish event, so only the fade's FINISHED ends the state; both
				// use STAR_SCALE_DURATION and end together.
				starScale.Init(
					star.transform,
					STAR_START_SCALE,
					VectorUtils.ONE,
					STAR_SCALE_DURATION,
					null);
				starFade.Init(star, 0f, 1f, STAR_SCALE_DURATION, FINISHED);
				
				starEffects[shownStarCount - 1].Play();
			}));
			showStar.AddAction(starScale);
			showStar.AddAction(starFade);

			{
				ShowIncrementalNumericText showIncremental = new ShowIncrementalNumericText(showShards, "SystemTime");
				showShards.AddAction(new FsmDelegateAction(showShards, delegate(FsmState owner)
				{
					softCurrencyView.SetActive(true);
					// A shardCount of 0 gives a duration of 0.
					float duration = shardCount / INCREMENT_SPEED;
					showIncremental.Init(softCurrencyTextMesh, 0, shardCount, duration, SHARDS_PREFIX, FINISHED);
				}));
				showShards.AddAction(showIncremental);
			}
			
			showContinueButton.AddAction(new FsmDelegateAction(
				showContinueButton,
				delegate (FsmState owner)
			{
				continueButton.SetActive(true);
			}));
			
			idle.AddTransition(START, scaleGraphic);
			scaleGraphic.AddTransition(FINISHED, checkShownStars);
			checkShownStars.AddTransition(SHOW_STAR, showStar);
			checkShownStars.AddTransition(FINISHED, showShards);
			showStar.AddTransition(FINISHED, checkShownStars);
			showShards.AddTransition(FINISHED, showContinueButton);
			showContinueButton.AddTransition(CONTINUE_PRESSED, idle);
			
			fsm.Start(IDLE);
		}
		
		private void FireFireworks()
		{
			for (int i = 0; i < fireworks.Length; i++)
			{
				fireworks[i].Fire();
			}
		}
		
		private void Hide()
		{
			viewRoot.transform.localScale = VectorUtils.ZERO;
			viewRoot.SetActive(false);
			
			for (int i = 0; i < starSprites.Length; i++)
			{
				starSprites[i].gameObject.SetActive(false);
			}
			
			softCurrencyView.SetActive(false);
			continueButton.SetActive(false);
			for (int i = 0; i < fireworks.Length; i++)
			{
				fireworks[i].Hide();
			}
		}
		
		/// <summary>
		/// Loops the star sequence: each pass increments shownStarCount and shows one star until it
		/// reaches starCount. With starCount 2, 0→1 shows star 0, 1→2 shows star 1, then 2 &gt;= 2
		/// sends FINISHED to the shard count-up. With starCount 0 the sequence goes straight to the
		/// count-up.
		/// </summary>
		private void DoCheckShownStars(FsmState state)
		{
			if (shownStarCount >= starCount)
			{
				state.SendEvent(FINISHED);
				return;
			}
			
			shownStarCount++;
			state.SendEvent(SHOW_STAR);
		}
		
		private void Update()
		{
			fsm.Update();
		}
		
		public void StartSequence(int starCount, int shardCount)
		{
			this.starCount = starCount;
			this.shardCount = shardCount;
			// Resetting the counter makes each run show stars starting from the first.
			shownStarCount = 0;
			fsm.SendEvent(START);
		}
		
		public void Continue()
		{
			Assertion.Assert(fsm.GetCurrentState() == showContinueButton);
			fsm.SendEvent(CONTINUE_PRESSED);
		}
	}
}
