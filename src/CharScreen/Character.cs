/*
 * Care-screen character singleton. On enable it loads its stats and shows them instantly.
 * ConsumeItem applies an item's energy and experience gains, animates the bars and uses up one
 * item.
 */
using Common;
using MainScreen;
using UnityEngine;

namespace CharScreen {
    public class Character : AbstarctEnablingSigleton<Character> {
        public RatingGameType RatingGameType;
        public PopUp SuperHeroPopUp;

        private CharStats _stats;

        private void OnEnable() {
            _stats = CharStats.GetForChar(RatingGameType);
            UpdateStats(false, true);
        }

        public void ConsumeItem(Item item) {
            var energy = _stats.Energy;
            var exp = _stats.Expirience;

            _stats.Energy += item.EnergyGain;
            _stats.Expirience += item.ExpGain;
            // If the caps left both values unchanged, for example 6/6 energy and 200/200
            // experience, the item is kept and only the full-energy message shows.
            if (energy == _stats.Energy && exp == _stats.Expirience) {
                AbstarctEnablingSigleton<UiManager>.GetInstance().OnFullEnergyFed();
                return;
            }

            if (item.IsPremium) {
                AbstarctEnablingSigleton<UiManager>.GetInstance().OnFavoriteFed();
            }
            
            item.DecrementQuantity();
            UpdateStats(true, false);
        }

        private void UpdateStats(bool isFed, bool immideatly) {
            AbstarctEnablingSigleton<UiManager>.GetInstance().UpdateStats(this, isFed, immideatly);
        }

        public CharStats GetStats() {
            return _stats;
        }

        /// <summary>
        /// OnMouseDown needs a collider on this object; a tap only triggers the tap animation.
        /// </summary>
        private void OnMouseDown() {
            AbstarctEnablingSigleton<UiManager>.GetInstance().OnCharTap(this);
        }
        
    }
}
