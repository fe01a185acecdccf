/*
 * Drives the background music with a finite state machine whose states start, stop or fade
 * playlists. The public methods only send named events to the machine, and Update advances it.
 * Timed waits and fades therefore progress only while the owner keeps calling Update. The
 * constructor builds the machine and starts it in Idle. It also reads the lengths of the level
 * failed and level completed clips and looks up playlist controllers, so those playlists must
 * already exist when it runs.
 */
using Common.Fsm;
using Common.Fsm.Action;
using UnityEngine;
using Common.Query;

namespace Game
{
	public class BgmBehaviour {

		private const string IDLE = "Idle";

		private const string REQUEST_BATTLE = "RequestBattle";

		private const string REQUEST_NON_BATTLE = "RequestNonBattle";

		private const string REQUEST_FAILED = "RequestFailed";

		private const string REQUEST_LEVEL_COMPLETED = "RequestLevelCompleted";

		private const string FADE = "Fade";

		private const string FINISHED = "Finished";

		private const string FADE_TO_NON_BATTLE = "FadeToNonBattle";

		private const string BATTLE_CONTROLLER = "BattlePlaylistController";

		private const string BOSS_CONTROLLER = "BossController";

		private const string NON_BATTLE_CONTROLLER = "NonBattlePlaylistController";

		private const string LEVEL_FAILED_CONTROLLER = "LevelFailedPlaylistController";

		private const string LEVEL_COMPLETED_CONTROLLER = "LevelCompletedPlaylistController";

		private const string LEVEL_COMPLETE_PLAYLIST = "LevelCompleted";

		private const string LEVEL_FAILED_PLAYLIST = "LevelFailed";

		private const float BATTLE_FADE_OUT = 0.5f;

		private const float NON_BATTLE_FADE_IN = 0.5f;

		private const float NON_BATTLE_FADE_OUT = 0.5f;

		private Fsm fsm;

		private FsmState nonBattle;

		public BgmBehaviour() {
			PrepareFsm();
		}

		private void PrepareFsm() {
			fsm = new Fsm("BgmBehaviour");

			FsmState idle = fsm.AddState(IDLE);
			nonBattle = fsm.AddState("NonBattle");
			FsmState fadeNonBattle = fsm.AddState("FadeNonBattle");
			FsmState battle = fsm.AddState("Battle");
			FsmState fadeBattle = fsm.AddState("FadeBattle");
			FsmState failed = fsm.AddState("Failed");
			FsmState levelCompleted = fsm.AddState("LevelCompleted");
			FsmState fadeLevelComplete = fsm.AddState("FadeLevelComplete");
			FsmState stopAll = fsm.AddState("StopAll");

			nonBattle.AddAction(
				new FsmDelegateAction(
					nonBattle,
					(owner) => {
						PlayInstantly(NON_BATTLE_CONTROLLER);
					}
				)
			);

			SetupFadeNonBattleActions(fadeNonBattle);

			battle.AddAction(
				new FsmDelegateAction(
					battle,
					(owner) => {
						PlayBattleTheme();                                               
					}
				)
			);

			// FadeBattle fades the normal and boss battle controllers together over the same
			// duration. Only the boss fade carries FINISHED, so a single event returns the machine
			// to Idle.
			FadePlaylistVolume battleControllerFadeOut = new FadePlaylistVolume(fadeBattle, "SystemTime");
			battleControllerFadeOut.Init(BATTLE_CONTROLLER, 1.0f, 0.0f, BATTLE_FADE_OUT, null);
			fadeBattle.AddAction(battleControllerFadeOut);

			FadePlaylistVolume bossControllerFadeOut = new FadePlaylistVolume(fadeBattle, "SystemTime");
			bossControllerFadeOut.Init(BOSS_CONTROLLER, 1.0f, 0.0f, BATTLE_FADE_OUT, FINISHED);
			fadeBattle.AddAction(bossControllerFadeOut);

			TimedWaitAction levelFailedWait = new TimedWaitAction(failed, "SystemTime", FINISHED);
			// The wait ends slightly before the jingle's clip does. With a 3.0 second clip,
			// FINISHED fires after 2.7 seconds and the machine moves to StopAll. The completed
			// jingle below uses 0.2 seconds instead.
			float levelFailedClipDuration = MasterAudio.GrabPlaylist(LEVEL_FAILED_PLAYLIST).MusicSettings[0].clip.length;
			levelFailedWait.Init(levelFailedClipDuration - 0.3f);
			failed.AddAction(levelFailedWait);
			failed.AddAction(
				new FsmDelegateAction(
					failed,
					(owner) => {
						PlayInstantly(LEVEL_FAILED_CONTROLLER);
					}
				)
			);

			TimedWaitAction levelCompletedWait = new TimedWaitAction(levelCompleted, "SystemTime", FINISHED);
			float levelCompletedClipDuration = MasterAudio.GrabPlaylist(LEVEL_COMPLETE_PLAYLIST).MusicSettings[0].clip.length;
			levelCompletedWait.Init(levelCompletedClipDuration - 0.2f);
			levelCompleted.AddAction(levelCompletedWait);
			levelCompleted.AddAction(
				new FsmDelegateAction(
					levelCompleted,
					(owner) => {
						MasterAudio.StopAllPlaylists();
						// Volume is reset to 1 because the fades in FadeLevelComplete and
						// FadeNonBattle leave this controller at 0.
						PlaylistController.InstanceByName(LEVEL_COMPLETED_CONTROLLER).playlistVolume = 1;
						MasterAudio.TriggerRandomPlaylistClip(LEVEL_COMPLETED_CONTROLLER);
					}
				)
			);

			FadePlaylistVolume levelCompletedFadeOut = new FadePlaylistVolume(fadeLevelComplete, "SystemTime");
			levelCompletedFadeOut.Init(LEVEL_COMPLETED_CONTROLLER, 1.0f, 0.0f, BATTLE_FADE_OUT, FINISHED);
			fadeLevelComplete.AddAction(levelCompletedFadeOut);

			stopAll.AddAction(
				new FsmDelegateAction(
					stopAll,
					(owner) => {
						MasterAudio.StopAllPlaylists();
					}
				)
			);

			// Only Idle accepts RequestNonBattle, so non-battle music starts from Idle or when
			// FadeLevelComplete finishes. Battle is reached from Idle, Failed or StopAll.
			idle.AddTransition(REQUEST_NON_BATTLE, nonBattle);
			idle.AddTransition(REQUEST_BATTLE, battle);

			nonBattle.AddTransition(FADE, fadeNonBattle);
			fadeNonBattle.AddTransition(FINISHED, idle);

			battle.AddTransition(FADE, fadeBattle);
			battle.AddTransition(REQUEST_FAILED, failed);
			battle.AddTransition(REQUEST_LEVEL_COMPLETED, levelCompleted);
			fadeBattle.AddTransition(FINISHED, idle);
			failed.AddTransition(FADE, fadeNonBattle);
			failed.AddTransition(REQUEST_BATTLE, battle);
			// After the failed or completed jingle ends, StopAll silences everything but still
			// accepts a fade, a fade to non-battle or a new battle request.
			failed.AddTransition(FINISHED, stopAll);
			levelCompleted.AddTransition(FADE, fadeNonBattle);
			levelCompleted.AddTransition(
				FADE_TO_NON_BATTLE,
				fadeLevelComplete
			);
			levelCompleted.AddTransition(FINISHED, stopAll);
			stopAll.AddTransition(FADE, fadeNonBattle);
			stopAll.AddTransition(FADE_TO_NON_BATTLE, fadeLevelComplete);
			stopAll.AddTransition(REQUEST_BATTLE, battle);
			// Unlike the other fades, finishing this one goes straight into NonBattle rather than
			// Idle.
			fadeLevelComplete.AddTransition(FINISHED, nonBattle);

			fsm.Start(IDLE);
		}

		private void StopBattleControllers() {
			MasterAudio.StopPlaylist(BATTLE_CONTROLLER);
			MasterAudio.StopPlaylist(BOSS_CONTROLLER);
		}

		private void PlayBattleTheme() {
			int level = QuerySystem.Query<int>("GetCurrentLevelNumber");
			// Every fifth level gets the boss theme. Level 10 gives 10 % 5 == 0 and plays the boss
			// controller, while level 7 plays the normal battle controller.
			if (level % 5 == 0) {
				PlayInstantly(BOSS_CONTROLLER);
			} else {
				PlayInstantly(BATTLE_CONTROLLER);
			}
		}

		private void PlayInstantly(string playlistController) {
			// Volume is set back to 1 first because the fade states end with the controller at 0.
			// Every playlist is then stopped so only this controller's random clip plays.
			PlaylistController.InstanceByName(playlistController).playlistVolume = 1;
			MasterAudio.StopAllPlaylists();
			MasterAudio.TriggerRandomPlaylistClip(playlistController);
		}

		/// <summary>
		/// The non-battle, completed and failed controllers fade together, so whichever of them was
		/// playing is faded out. Only the failed fade sends FINISHED, which returns the machine to
		/// Idle.
		/// </summary>
		private void SetupFadeNonBattleActions(FsmState state) {
			FadePlaylistVolume nonBattlePlaylistFade = new FadePlaylistVolume(state, "SystemTime");
			nonBattlePlaylistFade.Init(NON_BATTLE_CONTROLLER, 1.0f, 0.0f, NON_BATTLE_FADE_OUT, null);
			state.AddAction(nonBattlePlaylistFade);

			FadePlaylistVolume levelCompletePlaylistFade = new FadePlaylistVolume(state, "SystemTime");
			levelCompletePlaylistFade.Init(LEVEL_COMPLETED_CONTROLLER, 1.0f, 0.0f, NON_BATTLE_FADE_OUT, null);
			state.AddAction(levelCompletePlaylistFade);

			FadePlaylistVolume levelFailedPlaylistFade = new FadePlaylistVolume(state, "SystemTime");
			levelFailedPlaylistFade.Init(LEVEL_FAILED_CONTROLLER, 1.0f, 0.0f, NON_BATTLE_FADE_OUT, FINISHED);
			state.AddAction(levelFailedPlaylistFade);
		}

		public void PlayBattle() {
			fsm.SendEvent(REQUEST_BATTLE);
		}

		public void PlayNonBattle() {
			// Construction leaves the machine in Idle, so the controller's first call moves it
			// into NonBattle. Later calls are skipped while NonBattle is current.
			if (fsm.GetCurrentState() == nonBattle) {
				// nao faz quando esta abrindo o primeiro level
				return;
			}
			fsm.SendEvent(REQUEST_NON_BATTLE);
		}

		public void Fade() {
			fsm.SendEvent(FADE);
		}

		public void PlayLevelFailed() {
			fsm.SendEvent(REQUEST_FAILED);
		}

		public void PlayLevelCompleted() {
			fsm.SendEvent(REQUEST_LEVEL_COMPLETED);
		}

		public void FadeToNonBattle() {
			fsm.SendEvent(FADE_TO_NON_BATTLE);
		}

		public void Update() {
			fsm.Update();
		}
	}

}
