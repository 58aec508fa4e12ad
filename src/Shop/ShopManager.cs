/*
 * Singleton shop economy with two balances. The ordinary balance refills to MaxMoney on a timer
 * persisted through PersistenceManager, and the premium balance buys a fixed number of items by
 * tier. Start zeroes Money and launches a coroutine that waits for the next refill time, refills,
 * saves that moment and restarts itself. BuyItems turns a balance into random inventory items and
 * hands them to a callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Shop
{
    public class ShopManager : AbstarctEnablingSigleton<ShopManager>
    {
        public int MaxMoney = 10;
        public int PremiumItemPrice = 100;
        public int MoneyAddIntervalSeconds = 5;

        public int Money { get; private set; }
        public int PremiumMoney { get; private set; }
        public DateTime NextMoneyAddTme { get; private set; }


        // Use this for initialization
        void Start()
        {
            Money = 0;
            NextMoneyAddTme = CalculateNextMoneyTime();
            StartCoroutine(UpdateMoney());
        }

        public void BuyItems(Action<List<Item>> callback, bool isPremium)
        {
            var premiumDevider = calcPremiumValue();
            // The item count is the premium tier or the whole ordinary balance; a list built with
            // that capacity makes Capacity equal the count for the loop.
            var result = new List<Item>(isPremium? premiumDevider: Money);
            for (var i = 0; i < result.Capacity; i++)
            {
                var items = AbstarctEnablingSigleton<Inventory>.GetInstance().ItemTypes.Where(item => item.IsPremium == isPremium).ToArray();
                // Needs at least one item type with a matching premium flag whenever the count is
                // above zero.
                var item = items[Random.Range(0, items.Length)];
                result.Add(item);
                AbstarctEnablingSigleton<Inventory>.GetInstance().CreateItem(item.Id);
            }
            // Only the spent currency is reset; a premium balance below the lowest tier buys
            // nothing and is kept.
            Money = isPremium ? Money : 0;
            PremiumMoney = isPremium && premiumDevider > 0 ? 0 : PremiumMoney;
            callback(result);
        }

        private int calcPremiumValue()
        {
            // Tiers: below 350 buys nothing, 350–499 buys 3, 500–699 buys 5 and 700 or more buys
            // 7, so a balance of 520 gives 5 items.
            if (PremiumMoney < 350)
            {
                return 0;
            }
            if (PremiumMoney < 500)
            {
                return 3;
            }
            if (PremiumMoney < 700)
            {
                return 5;
            }
            return 7;

        }

        public void AddPremiumMoney(int amount)
        {
            PremiumMoney = amount;
        }


        private IEnumerator UpdateMoney()
        {
            while (NextMoneyAddTme.Subtract(DateTime.Now).TotalSeconds > 0 )
            {
                yield return null;
            }
            // This sets rather than adds, so the unspent balance never exceeds MaxMoney.
            Money = MaxMoney;
            Debug.Log("Money added");
            SaveCurrentTime();
            NextMoneyAddTme = CalculateNextMoneyTime();
            StartCoroutine(UpdateMoney());
        }

        private void SaveCurrentTime()
        {
            PersistenceManager.SaveTime(DateTime.Now.ToBinary());
        }

        private DateTime CalculateNextMoneyTime()
        {
            var time = PersistenceManager.LoadLastTimeGained();
            // With no saved time, a refill is due at once.
            if (time == 0)
            {
                return DateTime.Now;
            }
            var lasttime = DateTime.FromBinary(time);
            // A saved time later than now is treated as due immediately.
            if (DateTime.Now.Subtract(lasttime).TotalSeconds < 0)
            {
                return DateTime.Now;
            }
            // A refill saved at time t gives t + 5 seconds with the default interval.
            return lasttime.Add(TimeSpan.FromSeconds(MoneyAddIntervalSeconds));
        }
    }
}
