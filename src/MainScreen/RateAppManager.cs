/*
 * Offers the rate-app window once: on start, unless a saved flag says it was shown, it opens the
 * window when any game type's character has at least ExpThreshold experience; OpenMarket opens the
 * store page for the current platform.
 */
using System;
using CharScreen;
using Common;
using MainScreen;
using UnityEngine;

namespace MainScreen {
    public class RateAppManager : MonoBehaviour {
        public Transform RateAppWindow;
        public int ExpThreshold = 20;
        private static string RATE_APP_SHOWN_KEY = "RATE_APP_SHOWN";

        private void Start() {
            // The -1 default means the key was never saved; any saved value skips the check.
            var rateAppShown = PlayerPrefs.GetInt(RATE_APP_SHOWN_KEY, -1);
            if (rateAppShown >= 0) {
                return;
            }

            foreach (var character in Enum.GetValues(typeof(RatingGameType))) {
                var charStats = CharStats.GetForChar((RatingGameType) character);
                if (charStats.Expirience >= ExpThreshold) {
                    RateAppWindow.gameObject.SetActive(true);
                    PlayerPrefs.SetInt(RATE_APP_SHOWN_KEY, 1);
                    PlayerPrefs.Save();
                }
            }
        }


        public void OpenMarket() {
          // Android gets a market link, every other platform an App Store link.
          var link = Application.platform == RuntimePlatform.Android
              ? "market://details?id=com.example.app"
              : "itms-apps://itunes.apple.com/us/app/example-app/id0000000000";
          Debug.LogError("Opening " + link);
          Application.OpenURL(Uri.EscapeUriString(link));
        }
    }
}
