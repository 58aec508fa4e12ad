/*
 * One leaderboard row: writes place, player name and score into its three text fields.
 */
using Common;
using UnityEngine;
using UnityEngine.UI;

namespace CharScreen {
    public class CharRatingBar : MonoBehaviour {
        public Text RatingPosition;
        public Text RatingName;
        public Text RatingScore;

        public void UpdateRating(string pos, string playerName, string score) {
            RatingPosition.text = pos;
            RatingName.text = playerName;
            RatingScore.text = score;
        }
    }
}
