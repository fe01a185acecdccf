/*
 * A debug IMGUI panel for the Facebook SDK. Its buttons call FB.Init and FB.Login, and its labels
 * show the init state, the login state, the user id and the last logged message. hasInit is set
 * only by the OnInitComplete callback, and it gates the Log In button.
 */
using UnityEngine;

using Game.Facebook;
using Facebook;
using Common.Logger;

namespace Game {
	public class FacebookTest : MonoBehaviour {	

		[SerializeField]
		private bool hasInit;

		private string log = string.Empty;

		void OnInitComplete() {
			Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
			hasInit = true;
		}
			
		private void OnHideUnity(bool isGameShown) {
			Log("Is game showing? " + isGameShown);
		}

		void OnGUI() {
			GUILayout.BeginVertical();
			if (GUILayout.Button("FB Init", GUILayout.Height(GetElementHeight()))) {
				FB.Init(OnInitComplete, OnHideUnity);
			}
			RenderLogin();

			GUILayout.Label("Has Init: " + hasInit, GUILayout.Height(GetElementHeight()));
			GUILayout.Label("Has Logged In: " + FB.IsLoggedIn, GUILayout.Height(GetElementHeight()));
			if (FB.IsLoggedIn) {
				GUILayout.Label("User: " + FB.UserId, GUILayout.Height(GetElementHeight()));
			}

			GUILayout.Label(log, GUILayout.Height(GetElementHeight()));
			GUILayout.EndVertical();
		}

		private void RenderLogin() {
			// The Log In button appears only after init has completed and disappears once a login
			// succeeds.
			if (!hasInit || FB.IsLoggedIn ) {
				return;
			}
			if (GUILayout.Button("Log In", GUILayout.Height(GetElementHeight()))) {
				// Requests the email and publish_actions permissions. The callback logs the
				// outcome and then always logs both the result text and the error.
				FB.Login("email,publish_actions", delegate(FBResult result) {
					if (FB.IsLoggedIn) {
						Log("Logged in: " + FB.UserId);
					} else {
						Log("User cancelled log in");
					}
					Common.Logger.Logger.GetInstance().Log("Result Text: " + result.Text);
					Common.Logger.Logger.GetInstance().LogError("Result Error: " + result.Error);
				});
			}
		}

		private void Log(string message) {
			Common.Logger.Logger.GetInstance().Log(message);
			this.log = message;
		}

		/// <summary>
		/// Each row is a tenth of the screen height; a 1080-pixel screen gives 108-pixel rows.
		/// </summary>
		private static int GetElementHeight() {
			return (int)(Screen.height * 0.1f);
		}
	}
}
