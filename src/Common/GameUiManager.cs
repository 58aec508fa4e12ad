/*
 * Drives the in-game score label and the end-of-game sequence. After a delay, it hides the
 * character, records the rating, grants rewards for it, and opens the normal or heroic game-over
 * panel. OnGameOver may be called many times, but the sequence runs once.
 */
using System.Collections;
using CatGame;
using CharScreen;
using UnityEngine;
using UnityEngine.UI;

namespace Common {
    public class GameUiManager : AbstarctEnablingSigleton<GameUiManager> {
        /// <summary>
        /// set 0, если мгновенно
        /// </summary>
        public float DeathDelay = 1f;

        public GameOverPanel GameOverPanel;

        public GameOverPanel GameOverHeroicPanel;

        public Text ScoreText;
        public Text RecordText;

        private bool _gameOver;

        private void Start() {
            GameOverPanel.gameObject.SetActive(false);
            GameOverHeroicPanel.gameObject.SetActive(false);
        }

        public void UpdateScoreText(int rating) {
            ScoreText.text = rating.ToString();
        }

        public void OnGameOver(int rating, GameObject charToDisable) {
            if (_gameOver) {
                return;
            }

            _gameOver = true;
            StartCoroutine(GameOverAsync(rating, charToDisable));
        }

        private IEnumerator GameOverAsync(int rating, GameObject charToDisable) {
            // This wait uses scaled time, so it does not advance while Time.timeScale is 0.
            yield return new WaitForSeconds(DeathDelay);
            
            if (charToDisable != null) {
                charToDisable.SetActive(false);
            }
            
            RatingGameType gameType = MiniGameInfo.GetInstance().RatingGameType;
            var charStats = CharStats.GetForChar(gameType);
            PersistenceManager.LoadCharStats(charStats);
            bool gotExp = charStats.IsMaxExp();

            // The rating is recorded only when the character has maximum experience, and the
            // record label shows the larger of the stored and new values.
            if (gotExp) {
                int oldRating = PersistenceManager.GetCurrentRating(gameType);
                RecordText.text = (oldRating > rating ? oldRating : rating).ToString();
                PersistenceManager.SaveRating(gameType, rating);
            }

            int expReward = GrantRewards(charStats, rating);

            var panel = MiniGameInfo.GetInstance().IsSuper ? GameOverHeroicPanel : GameOverPanel;

            // Activation comes before AcceptStats because, when the energy panel becomes active,
            // its OnEnable hides both indicators and AcceptStats then shows one.
            panel.gameObject.SetActive(true);
            panel.AcceptStats(charStats, rating, expReward);
            // Sets the paused flag without stopping time.
            GameEventManager.UiPause();
        }

        /// <summary>
        /// Выдает награды за рейтинг (энергию и опыт), возвращает полученный опыт.
        /// </summary>
        private int GrantRewards(CharStats charStats, int rating) {
            var rewardBracket = RewardRules.GetInstance().GetBracketForRating(rating);
            // Adds the bracket's energy and experience to the loaded stats, and only the
            // experience is returned for display.
            charStats.Energy += rewardBracket.EnergyReward;
            charStats.Expirience += rewardBracket.ExpReward;
            return rewardBracket.ExpReward;
        }

        public void OnRestartButtonClick() {
            MiniGameLoader.GetInstance().RestartGame();
        }

        public void OnBackButtonClick() {
            MiniGameLoader.GetInstance().LoadMainScreen();
        }
    }
}
