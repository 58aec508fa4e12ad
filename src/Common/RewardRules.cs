/*
 * Maps a rating to the bracket with the highest threshold not above it. Start sorts the brackets
 * by Rating, so lookups must come after Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Common
{
    public class RewardRules : AbstarctEnablingSigleton<RewardRules>
    {
        [Serializable]
        public class RewardBracket
        {
            public int Rating;
            public int EnergyReward;
            public int ExpReward;
        }

        public RewardBracket[] Brackets;

        private SortedList<int, RewardBracket> _sortedBrackets;

        private void Start()
        {
            _sortedBrackets = new SortedList<int, RewardBracket>();

            foreach (var bracket in Brackets)
            {
                // SortedList throws on a second bracket with the same Rating.
                _sortedBrackets.Add(bracket.Rating, bracket);
            }
        }

        public RewardBracket GetBracketForRating(int rating)
        {
            // With thresholds 0, 100 and 500, a rating of 250 gives the 100 bracket. A rating
            // below the lowest threshold makes Last throw.
            return _sortedBrackets.Last(pair => rating >= pair.Key).Value;
        }
    }
}
