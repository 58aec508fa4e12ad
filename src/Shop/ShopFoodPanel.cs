/*
 * Singleton shop panel that shows either a collect screen or a no-food screen, depending on the
 * ShopManager balance, and lists bought items. While not premium it refreshes the money counter
 * each frame and switches to the collect screen once money arrives. A buy click hides the collect
 * screen and asks ShopManager for items. These come back through UpdateFood, which shows one view
 * per item type with its count.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using UnityEngine;
using UnityEngine.UI;

namespace Shop
{
    public class ShopFoodPanel: AbstarctEnablingSigleton<ShopFoodPanel>
    {
        public ShopItemView ItemPrefab;

        public GameObject NoFoodPanel;
        public GameObject CollectFoodPanel;
        public GameObject MoneyCounter;
        public bool IsPremium;


        void OnEnable()
        {
            CheckMoneyAndShowPanel();
        }

        private void CheckMoneyAndShowPanel()
        {
            // Both panels are hidden first so that exactly one ends up active.
            CollectFoodPanel.SetActive(false);
            NoFoodPanel.SetActive(false);
            if (AbstarctEnablingSigleton<ShopManager>.GetInstance().Money > 0 || IsPremium)
            {
                CollectFoodPanel.SetActive(true);
            }
            else
            {
                NoFoodPanel.SetActive(true);
            }
        }

        void Update()
        {
            // Premium mode skips counter updates because its collect screen was already chosen on
            // enable.
            if (IsPremium)
            {
                return;
            }
            int money = AbstarctEnablingSigleton<ShopManager>.GetInstance().Money;
            MoneyCounter.GetComponentInChildren<Text>().text = money.ToString();
            if ((money > 0) && NoFoodPanel.activeSelf)
            {
                CheckMoneyAndShowPanel();
            }
        }

        public void OnBuyButtonClick(bool isPremium)
        {
            CollectFoodPanel.gameObject.SetActive(false);
            AbstarctEnablingSigleton<ShopManager>.GetInstance().BuyItems(UpdateFood, isPremium);
        }

        public void UpdateFood(List<Item> itemPack)
        {
            foreach (var itemView in GetComponentsInChildren<ShopItemView>())
            {
                Destroy(itemView.gameObject);
            }
            // Counts items per Id: ids [2, 2, 5] give {2: 2, 5: 1}, which produces two views
            // labelled 2 and 1.
            var ItemCounts = itemPack.GroupBy(item => item.Id).ToDictionary(group => group.Key,
               group => group.Count());
            foreach (KeyValuePair<int,int> idToCount in ItemCounts)
            {
                // This throws if the inventory has no item type with this Id.
                var item =AbstarctEnablingSigleton<Inventory>.GetInstance().ItemTypes.First(i => i.Id.Equals(idToCount.Key));
                var itemView = Instantiate(ItemPrefab, transform);
                itemView.GetComponent<Image>().sprite = item.GetComponent<Image>().sprite;
                itemView.GetComponentInChildren<Text>().text = idToCount.Value.ToString();
            }
        }

        void OnDisable()
        {
            foreach (var shopItemView in GetComponentsInChildren<ShopItemView>())
            {
                Destroy(shopItemView.gameObject);
            }
        }
    }
}
