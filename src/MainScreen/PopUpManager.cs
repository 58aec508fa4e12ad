/*
 * Remembers which popups were shown, persisting a "true" flag in PlayerPrefs under a key built
 * from the active scene and popup name, and loads that set lazily on first query.
 */
using System.Collections.Generic;
using Common;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MainScreen {
    public class PopUpManager : AbstarctEnablingSigleton<PopUpManager> {
        public PopUp[] PopUps;
        private HashSet<PopUp> _alradyShown;
        private const string PopUpPfefix = "POP_UP_";
        
        private HashSet<PopUp> GetAlreadyShownPopUps() {
            if (_alradyShown != null) {
                return _alradyShown;
            }

            _alradyShown = new HashSet<PopUp>();
            foreach (var popup in PopUps) {
                // Only popups listed in PopUps are read from storage.
                if (PlayerPrefs.GetString(GetPopUpName(popup)) == "true") {
                    _alradyShown.Add(popup);
                }
            }

            return _alradyShown;
        }

        private static string GetPopUpName(PopUp popUp) {
            // For example, scene Main and popup Intro give the key POP_UP_Main_Intro.
            return PopUpPfefix + SceneManager.GetActiveScene().name + "_" + popUp.name;
        }

        public bool IsShown(PopUp popUp) {
            return GetAlreadyShownPopUps().Contains(popUp);
        }

        public void OnPopUpShown(PopUp popup) {
            PlayerPrefs.SetString(GetPopUpName(popup), "true");
            PlayerPrefs.Save();
            // Relies on the cache already existing; PopUp calls IsShown first, which builds it.
            _alradyShown.Add(popup);
        }
    }
}
