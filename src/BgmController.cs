/*
 * Bridges game notifications to background music. On Awake it registers for notifications and
 * starts a coroutine that, one frame later, stops every playlist, builds the volume control and
 * the music state machine, starts non-battle music and mutes it if the saved BgmOn variable is
 * false. After that, HandleNotification turns each known notification id into one call on the
 * state machine or the volume control, and Update drives both every frame.
 */
using UnityEngine;
using System.Collections;
using Common.Notification;

public class BgmController : MonoBehaviour, NotificationHandler {

	private const string BGM_ON = "BgmOn";

	private Game.VolumeControl volumeControl;

	private Game.BgmBehaviour behaviour;

	private void Awake() {
		StartCoroutine(Prepare());
		NotificationSystem.GetInstance().AddHandler(this);
	}

	private IEnumerator Prepare() {
		yield return null; // waits 1 frame for the PlaylistControlers to be created
		MasterAudio.StopAllPlaylists();
		volumeControl = new Game.VolumeControl("SystemTime");
		behaviour = new Game.BgmBehaviour();
		behaviour.PlayNonBattle();

		// The stored BgmOn setting is applied after non-battle music has started, so the music
		// still begins but is silenced through the volume control.
		bool bgmOn = GameVariablesComponent.GetInstance().GetAsBool(BGM_ON);
		if (!bgmOn) {
			volumeControl.TurnOff();
		}
	}

	private void OnDestroy() {
		NotificationSystem.GetInstance().RemoveHandler(this);
	}

	public string GetNotificationHandlerId() {
		return "BgmController";
	}

	public void HandleNotification(Common.Notification.Notification notification) {
		const string LEVEL_LOADED = "LevelLoaded";
		const string FADE_OUT_TO_GAME_PLAY = "FadeOutToGamePlayStarted";
		const string FADE_OUT_TO_LEVEL_SELECT = "FadeOutToLevelSelectStarted";
		const string LEVEL_SELECT_OPENED = "LevelSelectOpened";
		const string LEVEL_FAILED = "LevelFailed";
		const string LEVEL_COMPLETED = "LevelCompleted";
		const string TURN_ON_BGM = "TurnOnBgm";
		const string TURN_OFF_BGM = "TurnOffBgm";
		const string FINAL_LEVEL_COMPLETED = "FinalLevelCompleted";
		string id = notification.GetId();
		switch(id) {
		case LEVEL_LOADED: behaviour.PlayBattle();break;
		case FADE_OUT_TO_GAME_PLAY: behaviour.Fade(); break;
		case FADE_OUT_TO_LEVEL_SELECT: behaviour.Fade();break;
		case LEVEL_SELECT_OPENED: behaviour.PlayNonBattle();break;
		case LEVEL_FAILED : behaviour.PlayLevelFailed();break;
		case LEVEL_COMPLETED : behaviour.PlayLevelCompleted();break;
		case TURN_ON_BGM : volumeControl.TurnOn();break;
		case TURN_OFF_BGM : volumeControl.TurnOff();break;
		case FINAL_LEVEL_COMPLETED : behaviour.FadeToNonBattle();break;
		}
	}

	private void Update() {
		// Both objects are created only after Prepare's one-frame wait, so updates before then are
		// skipped.
		if (volumeControl == null || behaviour == null) {
			return;
		}
		volumeControl.Update();
		behaviour.Update();
	}

}
