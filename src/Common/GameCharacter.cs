/*
 * Singleton base for a character that reports its current rating.
 */
using UnityEngine;

namespace Common {
    public abstract class GameCharacter : AbstarctEnablingSigleton<GameCharacter> {
        public abstract int GetRating();
    }
}
