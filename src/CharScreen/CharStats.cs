/*
 * Holds a character's energy and experience, capped at 6 and 200. Instances come only from
 * GetForChar, which names them after the game type and loads saved values over the defaults of
 * full energy and zero experience. Both setters clamp to the maximum and save immediately.
 */
using System;
using Common;

namespace CharScreen {

    public class CharStats {
        private int _energy;
        private readonly int _maxEnergy;

        private int _expirience;
        private readonly int _maxExpirience;

        public readonly string CharName;

        const int CharMaxEnergy = 6;
        const int CharMaxExp = 200;
        
        private CharStats(string charName) {
            CharName = charName;
            
            _maxEnergy = CharMaxEnergy;
            _maxExpirience = CharMaxExp;
            _energy = _maxEnergy;
            _expirience = 0;
        }

        public int Energy {
            get { return _energy; }
            set {
                // Only the upper cap is applied: 5 + 3 becomes 6, but negative values pass
                // through.
                _energy = Math.Min(_maxEnergy, value);
                PersistenceManager.SaveCharStats(this);
            }
        }

        public int MaxEnergy {
            get { return _maxEnergy; }
        }

        public int Expirience {
            get { return _expirience; }
            set {
                _expirience = Math.Min(_maxExpirience, value);
                PersistenceManager.SaveCharStats(this);
            }
        }

        public int MaxExpirience {
            get { return _maxExpirience; }
        }

        public bool IsMaxExp() {
            // True only at exactly the cap, which the setter's clamping makes reachable.
            return Expirience == MaxExpirience;
        }
        
        public static CharStats GetForChar(Common.RatingGameType gameType) {
            var stats = new CharStats(gameType.ToString());
            PersistenceManager.LoadCharStats(stats);
            return stats;
        }
    }
}
