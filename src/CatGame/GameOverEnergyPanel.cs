/*
 * Shows the character's remaining energy on the game-over screen, either as a bar filled to the
 * energy ratio or as a separate panel once energy is gone.
 */
using CharScreen;
using UnityEngine;

namespace CatGame {
    public class GameOverEnergyPanel : MonoBehaviour {
        public UiBar EnergyBar;
        public GameObject NoEnergyPanel;

        private void OnEnable() {
            EnergyBar.gameObject.SetActive(false);
            NoEnergyPanel.SetActive(false);
        }

        public void AcceptStats(CharStats stats) {
            if (stats.Energy > 0) {
                EnergyBar.gameObject.SetActive(true);
                // The float cast avoids integer division, so 3 of 10 energy fills the bar to 0.3
                // rather than 0.
                EnergyBar.UpdateBar((float) stats.Energy / stats.MaxEnergy);
            }
            else {
                NoEnergyPanel.SetActive(true);
            }
        }
    }
}
