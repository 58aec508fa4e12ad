/*
 * Holds the game type and super flag that MiniGameLoader.RestartGame reloads.
 */
using UnityEngine.Serialization;

namespace Common
{
    public class MiniGameInfo : AbstarctEnablingSigleton<MiniGameInfo>
    {
        public RatingGameType RatingGameType;
        public bool IsSuper;
    }
}
