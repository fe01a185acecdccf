/*
 * After redirectDuration seconds, counted by a CountdownTimer that Update advances, it runs
 * JavaScript in the hosting page through Application.ExternalEval. The script lowercases the top
 * window's URL, and if that URL contains none of the allowed sites, it sends the top window to the
 * first redirect URL. The check runs once, because the component disables itself afterwards.
 */
using Common;
using System.Text;
using UnityEngine;

namespace Game {

    public class WebSystem : MonoBehaviour {

        private const string GOOGLE_PLAY_URL = "https://play.google.com/store/apps/details?id=com.norvoro.tarsier";
        private static readonly string[] REDIRECT_URLS = new string[] {
            GOOGLE_PLAY_URL
        };

        private const string REDIRECT_SCRIPT_TEMPLATE =
            "var lowercase = window.top.location.href.toLowerCase(); if({0}) window.top.document.location.href = '{1}';";
        private const string CONDITION_SCRIPT_TEMPLATE = 
            "lowercase.indexOf('{0}') < 0";

        [SerializeField] private string[] allowedSites;
        [SerializeField] private float redirectDuration;

        private CountdownTimer timer;

        private void Awake() {
            // At least one site is required, because with none the generated condition would be
            // empty.
            Assertion.Assert(allowedSites.Length > 0);

            timer = new CountdownTimer(redirectDuration);
        }
            
        private void Update() {
            timer.Update();

            if (timer.HasElapsed()) {
                ProcessRedirection();
                // Disabling the component stops Update, so the redirect script is evaluated only
                // once.
                enabled = false;
            }
        }

        private void ProcessRedirection() {
            Application.ExternalEval(string.Format(REDIRECT_SCRIPT_TEMPLATE, ConstructConditionScript(), REDIRECT_URLS[0]));
        }

        private string ConstructConditionScript() {
            // Joins one indexOf test per site with " && ". For example, sites "A" and "b" give
            // "lowercase.indexOf('a') < 0 && lowercase.indexOf('b') < 0", which is true only when
            // the URL contains neither site. Each site is lowercased to match the lowercased href.
            StringBuilder builder = new StringBuilder();
            bool firstTime = true;
            for (int i = 0; i < allowedSites.Length; i++) {
                if (!firstTime) {
                    builder.Append(" && ");
                }

                builder.Append(string.Format(CONDITION_SCRIPT_TEMPLATE, allowedSites[i].ToLower()));
                firstTime = false;
            }
            return builder.ToString();
        }
    }
}
