/*
 * Fills one game-over panel with the energy state, the final score and an optional reward count.
 */
using CatGame;
using CharScreen;
using UnityEngine;
using UnityEngine.UI;

namespace Common {
    public class GameOverPanel : AbstarctEnablingSigleton<GameOverPanel> {
        public GameOverEnergyPanel GameOverEnergyPanel;
        public Text GameOverScoreText;
        public Text RewardText;

        public void AcceptStats(CharStats charStats, int rating, int reward) {
            GameOverEnergyPanel.AcceptStats(charStats);
            GameOverScoreText.text = rating + " очков";
            // RewardText may be left unassigned, in which case the reward is not shown.
            if (RewardText == null) {
                return;
            }
            RewardText.text = reward.ToString();
        }
    }
}
