/*
 * Fills the rating screen each time it is enabled. It takes the game type from the Character
 * singleton if one exists, otherwise from MiniGameInfo, and reads the player's saved best score.
 * It then shows either a no-connection frame, or the score, the next rating update date and the
 * top-ratings list. List rows are destroyed and rebuilt from the prefab on every enable that gets
 * ratings.
 */
using System;
using System.Collections.Generic;
using Common;
using UnityEngine;
using UnityEngine.UI;

namespace CharScreen {
    public class CharRatingWindow : MonoBehaviour {
        public CharRatingBar RatingBarPrefab;
        public Text UserTopScore;
        public Text RatingUpdateText;
        public Transform PersonalScore;
        public Transform NoExpFrame;
        public Transform NoConnectionFrame;

        [TextArea]
        public string Prefix;
        
        [TextArea]
        public string AfterRatingsText = "Все призы получены!";

        private void OnEnable() {

            var ratingType =
                AbstarctEnablingSigleton<Character>.IsPresent() ?
                    AbstarctEnablingSigleton<Character>.GetInstance().RatingGameType
                    : AbstarctEnablingSigleton<MiniGameInfo>.GetInstance().RatingGameType;
            
            var userRating= PersistenceManager.GetCurrentRating(ratingType);

            // A negative score means no connection: only the no-connection frame stays visible,
            // and the update text is cleared.
            if (userRating < 0) {
                NoConnectionFrame.gameObject.SetActive(true);
                PersonalScore.gameObject.SetActive(false);
                NoExpFrame.gameObject.SetActive(false);
                RatingUpdateText.text = string.Empty;
                return;
            }
            
            NoConnectionFrame.gameObject.SetActive(false);
            UserTopScore.text = userRating.ToString();
            SetRatingUpdateText(ratingType);

            var ratings = RatingManager.GetInstance().GetTopRatings(ratingType);


            // With no ratings, rows from an earlier enable stay as they were.
            if (ratings == null) {
                return;
            }
            
            ShowRatingBars(ratings);
        }

        private void ShowRatingBars(List<RatingClient.RatingInfo> ratings) {
            var group = GetComponentInChildren<VerticalLayoutGroup>(true);
            // The existing rows are collected before any are created, so new rows are not
            // destroyed. Destroy takes effect after the frame.
            var bars = GetComponentsInChildren<CharRatingBar>(true);
            foreach (var bar in bars) {
                Destroy(bar.gameObject);
            }
            
            for (int i = 0; i < ratings.Count; ++i) {
                var ratingBar = Instantiate(RatingBarPrefab, group.transform);
                // Place is the 1-based index in the returned list order.
                ratingBar.UpdateRating((i + 1).ToString(), ratings[i].name, ratings[i].rating.ToString());
            }
            
        }

        private void SetRatingUpdateText(RatingGameType gameType) {
            // Shows the personal score only at maximum experience, and the no-experience frame
            // otherwise.
            var maxExpAchieved = CharStats.GetForChar(gameType).IsMaxExp();
            
            PersonalScore.gameObject.SetActive(maxExpAchieved);
            NoExpFrame.gameObject.SetActive(!maxExpAchieved);
            
            var time = RatingManager.GetInstance().GetRatingUpdateTime();
            // A time of zero or less means no further update, so AfterRatingsText is shown.
            if (time <= 0) {
                RatingUpdateText.text = AfterRatingsText;
                return;
            }
            
            var date = UnixTimeStampToDateTime(time);
            
            // Builds "Prefix day month", looking up the month in the twelve names by Month - 1.
            RatingUpdateText.text = Prefix + " " + date.Day.ToString() + " " +
                                    _monthStrings[date.Month - 1];
        }

        private static readonly string[] _monthStrings = {
            "Января", "Февраля", "Марта", "Апреля", "Мая", "Июня",
            "Июля", "Августа", "Сентября", "Октября", "Ноября", "Декарбя"
        };
        
        /// <summary>
        /// Reads the value as milliseconds since the Unix epoch in UTC and converts it to local
        /// time; 86,400,000 is one day after the epoch.
        /// </summary>
        public static DateTime UnixTimeStampToDateTime( double unixTimeStamp )
        {
            var dateTime = new DateTime(1970, 1, 1, 0, 0, 0,	DateTimeKind.Utc );
            dateTime = dateTime.AddMilliseconds( unixTimeStamp ).ToLocalTime();
            return dateTime;
        }
    }
}
