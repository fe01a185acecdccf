/*
 * Tracks the player's remaining life for a level, shows it in a text mesh, and posts "LevelFailed"
 * when it reaches zero. "LevelLoaded" resets life to the configured maximum, and each
 * "CrawlerReachedGoal" subtracts the player-life damage of that crawler's unit.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Common.Notification;
using Game;
using UnityEngine;

// Responsible for tallying up hits that the player survives.
public class PlayerLife : MonoBehaviour, NotificationHandler
{
    private const string MAX_PLAYER_LIFE = "MaxPlayerLife";

	[SerializeField]
	private tk2dTextMesh textMesh;
	
	private ObscuredInt life;
	private ObscuredInt maxLife = 0;
	
	void Awake()
	{
		maxLife = GameVariablesComponent.GetInstance().GetAsInt(MAX_PLAYER_LIFE);
		Assertion.Assert(maxLife > 0);
		
		// Registers through FrequentNotifications, not NotificationSystem, so the
		// "CrawlerReachedGoal" notifications arrive here.
		FrequentNotifications.AddHandler(this);
	}

	void OnDestroy()
	{
		FrequentNotifications.RemoveHandler(this);
	}
	
	public string GetNotificationHandlerId()
	{
		return "PlayerLife";
	}
	
	public void HandleNotification(Notification notification)
	{
		switch (notification.GetId())
		{
		    case "LevelLoaded":
				SetLife(maxLife);
				break;
			
			case "CrawlerReachedGoal":
				DealPlayerDamage(notification);
				break;
		}
	}
	
	//--------------------------------------------------------------------------
	
	private void DealPlayerDamage(Notification notification)
	{
		// The parameter must be a GameObject that has a Crawler component; the cast and the
		// component lookup depend on it.
		GameObject critter = (GameObject)notification.GetParameter("CrawlerObject");
		Crawler crawlerScript = critter.GetComponent<Crawler>();
		Unit unit = crawlerScript.CachedUnit;
		
		SetLife(life - unit.UnitData.PlayerLifeDamage);
	}
	
	private void SetLife(int newLife)
	{
		life = newLife;
		// Life is clamped at 0. For example, life 3 and damage 5 gives -2, which is displayed as
		// 0.
		if (life < 0)
		{
			life = 0;
		}
		
		textMesh.text = life.ToString();
		textMesh.Commit();
		
		// Posted on every SetLife that leaves life at 0, including further hits after the first
		// failure.
		if (life <= 0)
		{
            NotificationSystem.GetInstance().Post("LevelFailed");
		}
	}

    public int Life
    {
        get { return life; }
    }
}
