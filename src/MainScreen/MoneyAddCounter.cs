/*
 * Shows a countdown to the shop's next money addition as hours:minutes:seconds, and hides its text
 * children while any money is held.
 */
using System;
using Common;
using Shop;
using UnityEngine;
using UnityEngine.UI;

namespace MainScreen {
    public class MoneyAddCounter : MonoBehaviour {
        public Text Text;

        private void SetChildrenActive(bool value) {
            // Passing true includes inactive children, so hidden texts can be shown again.
            foreach (var textObj in GetComponentsInChildren<Text>(true)) {
                textObj.gameObject.SetActive(value);
            }
        }

        private void Update() {
            if (ShopManager.GetInstance().Money > 0) {
                SetChildrenActive(false);
                return;
            }
            SetChildrenActive(true);
            
            if (Text == null) {
                return;
            }

            var timeToAdd = ShopManager.GetInstance().NextMoneyAddTme.Subtract(DateTime.Now);
            // Days are not shown: 1 day 2 hours 3 minutes 4 seconds appears as 02:03:04.
            Text.text = timeToAdd.Hours.ToString("D2") + ":" + timeToAdd.Minutes.ToString("D2") + ":" +
                        timeToAdd.Seconds.ToString("D2");
        }
    }
}
