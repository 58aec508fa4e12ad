/*
 * Keeps the score, adding BubbleCost for each popped bubble and DisconnectedBubbleCost for each
 * detached bubble, and shows it in RatingText; for example, 4 bubbles at cost 10 add 40.
 */
using Common;
using UnityEngine.UI;

namespace OctopusGame
{
	public class BubbleRatingManager : AbstarctEnablingSigleton<BubbleRatingManager>
	{
		public int BubbleCost;
		public int DisconnectedBubbleCost;
		public int TotalRating { get; private set; }
		public Text RatingText;
		
		private void Start()
		{
			TotalRating = 0;
			UpdateText();
		}

		private void UpdateText()
		{
			RatingText.text = TotalRating.ToString();
		}

		public void AddDestroyedBubbles(int count)
		{
			TotalRating += BubbleCost * count;
			UpdateText();
		}

		public void AddDisconnectedBubbles(int count)
		{
			TotalRating += DisconnectedBubbleCost * count;
			UpdateText();
		}
	}
}
