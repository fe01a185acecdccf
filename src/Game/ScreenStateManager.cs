/*
 * Tracks which screen the game is on with a small FSM that starts at DevSplash, moves to Title on
 * the TitleOpened event and to LevelSelect on LevelSelectLoaded. It listens to the notification
 * system between Awake and OnDestroy and turns a TitleOpened notification into the matching FSM
 * event. IsTitle lets behavior-tree tasks poll the current state.
 */
using UnityEngine;

using Common.Fsm;
using Common.Notification;

namespace Game {
	public class ScreenStateManager : MonoBehaviour, NotificationHandler {
		private const string DEV_SPLASH = "DevSplash";
		private const string TITLE_OPENED = "TitleOpened";
		private const string LEVEL_SELECT_LOADED = "LevelSelectLoaded";

		/// <summary>
		/// Each Update copies the FSM's current state name here, so it can be viewed in the
		/// Inspector.
		/// </summary>
		[SerializeField]
		private string currentScreen;
		private Fsm fsm;

		private FsmState title;
		private FsmState levelSelect;

		private void Awake() {
			PrepareFsm();
			NotificationSystem.GetInstance().AddHandler(this);
		}

		private void OnDestroy() {
			NotificationSystem.GetInstance().RemoveHandler(this);
		}

		private void PrepareFsm() {
			fsm = new Fsm("ScreenStateManager");
			FsmState devSplash = fsm.AddState(DEV_SPLASH);
			title = fsm.AddState("Title");
			levelSelect = fsm.AddState("LevelSelect");

			devSplash.AddTransition(TITLE_OPENED, title);
			title.AddTransition(LEVEL_SELECT_LOADED, levelSelect);

			fsm.Start(DEV_SPLASH);
		}

		private void Update() {
			fsm.Update();
			currentScreen = fsm.GetCurrentState().GetName();
		}

		public string GetNotificationHandlerId() {
			return "ScreenStateManager";
		}

		public void HandleNotification(Notification notification) {
			switch(notification.GetId()) {
				case TITLE_OPENED:
					fsm.SendEvent(TITLE_OPENED);
					break;
			}
		}

		public bool IsTitle() {
			return fsm.GetCurrentState() == title;
		}
	}
}
