/*
 * Handles the end of a level. It rates the run in stars from the player's remaining life, deposits
 * a soft-currency reward and plays the completion view. When the player continues, it moves on to
 * the next level or to the end-of-game flow. A "LevelCompleted" notification starts the show.
 * "GoToNextLevelRequested" closes the view, pops the input layer pushed during the show and posts
 * the next-scene notifications. The required components are looked up one frame after Awake.
 */
using Common.Notification;
using UnityEngine;
using Game.Input;
using Common.Query;
using CodeStage.AntiCheat.ObscuredTypes;

public class LevelCompleteManager : MonoBehaviour, NotificationHandler
{
	/// <summary>
	/// Level numbers of 30 and above end the game instead of moving on.
	/// </summary>
	private const int FINAL_LEVEL = 30;

	private const int DEFAULT_REWARD = 5;
	
	private const int REWARD_PER_STAR = 25;

	public static readonly string LAYER_NAME = "LevelCompleteInputLayer";
	
	private const string SOFT_CURRENCY_ACTOR_DESC = "Level Completed: ";
	
	[SerializeField]
	private Game.LevelCompleteView view;
	
	private PlayerLife playerLife;
	
	private LevelPerformanceManager performanceManager;
	
	private LevelProgression levelProgression;
	
	private void Awake()
	{
		NotificationSystem.GetInstance().AddHandler(this);
		
		Assertion.AssertNotNull(view);
		
		StartCoroutine(Prepare());
	}
	
	private System.Collections.IEnumerator Prepare()
	{
		// wait 1 frame
		yield return null;
		
		playerLife = Utils.GetRequiredComponent<PlayerLife>("PlayerLife");
		performanceManager = Utils.GetRequiredComponent<LevelPerformanceManager>("LevelPerformanceManager");
		levelProgression = Utils.GetRequiredComponent<LevelProgression>("LevelProcessor");
	}
	
	private void OnDestroy()
	{
		NotificationSystem.GetInstance().RemoveHandler(this);
	}
	
	#region NotificationHandler Impl
	
	public string GetNotificationHandlerId()
	{
		return "LevelCompleteManager";
	}
	
	public void HandleNotification(Notification notification)
	{
		switch (notification.GetId())
		{
		case "LevelCompleted":
			StartCoroutine(Show());
			break;
		
		case "GoToNextLevelRequested":
			// Continue asserts that the view is showing its continue button, so this notification
			// is expected only after the sequence finishes.
			view.Continue();
			Hide();
			ProceedToNextScene();
			break;
		}
	}
	
	private void ProceedToNextScene()
	{
		if (levelProgression.CurrentLevelNumber >= FINAL_LEVEL)
		{
			NotificationSystem.GetInstance().Post("FinalLevelCompleted");
		}
		else
		{
			NotificationSystem.GetInstance().Post("MoveToNextLevel");
			NotificationSystem.GetInstance().Post("RequestOpenLevelSelect");
		}
	}

	private System.Collections.IEnumerator Show()
	{
		yield return 0;
		// Post a notification to close any open building selection
		NotificationSystem.GetInstance().Post("CloseBuildingSelection");
		// The world time scale is set back to 1 before the view plays.
		var notif = NotificationSystem.GetInstance().Start("SetWorldTimeScale");
		notif.AddParameter("TimeScale", 1.0f);
		NotificationSystem.GetInstance().Post(notif);
		
		// Pushed here and popped in Hide when the player continues.
		InputLayerSystem.GetInstance().Push(LAYER_NAME);
		
		ProcessPerformance();
	}
	
	private void ProcessPerformance()
	{
		int numStars = GetNumStars();
		
		string levelName = levelProgression.GetCurrentLevel();
		int previousNumStars = performanceManager.GetPerformance(levelName);
		// The base reward applies unless the star count beats the stored best; then each new star
		// pays 25. For example, a best of 1 and a new 3 give 50, while matching or falling short
		// of the best gives 5. Only an improvement is saved.
		int reward = DEFAULT_REWARD;
		
		if (numStars > previousNumStars)
		{
			reward = (numStars - previousNumStars) * REWARD_PER_STAR;
			
			performanceManager.SetPerformance(levelName, numStars, true);
		}
		
		var depositComp = NotificationSystem.GetInstance().Start("DepositSoftCurrency");
		ObscuredInt obscuredReward = reward;
		depositComp.AddParameter("ResourceValue", obscuredReward);
		depositComp.AddParameter("ActorDescription",
								 SOFT_CURRENCY_ACTOR_DESC + levelName);
		NotificationSystem.GetInstance().Post(depositComp);
		
		// The view counts up the same reward that was deposited.
		view.StartSequence(numStars, reward);
	}
	
	/// <summary>
	/// Life of 9 or more gives 3 stars, 6 to 8 gives 2 and anything lower gives 1, so at least one
	/// star is always awarded.
	/// </summary>
	private int GetNumStars()
	{
		int life = playerLife.Life;
		if (life >= 9)
		{
			return 3;
		}
		
		if (life >= 6)
		{
			return 2;
		}

		return 1;
	}
	
	private void Hide()
	{
		InputLayerSystem.GetInstance().Pop(LAYER_NAME);
	}

	#endregion NotificationHandler Impl
}
