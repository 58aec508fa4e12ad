/*
 * Each frame swaps between a ready indicator and the money countdown: any money in the shop shows
 * the indicator, otherwise the countdown to the next money addition shows.
 */
using Common;
using Shop;
using UnityEngine;

namespace MainScreen {
    public class MainScreenShopButton : MonoBehaviour {
        public MoneyAddCounter MoneyAddCounter;
        public GameObject ReadyIndicator;
        
        private void Update() {
            if (ShopManager.GetInstance().Money > 0) {
                MoneyAddCounter.gameObject.SetActive(false);
                ReadyIndicator.SetActive(true);
            }
            else {
                ReadyIndicator.SetActive(false);
                MoneyAddCounter.gameObject.SetActive(true);
            }
        }
    }
}
