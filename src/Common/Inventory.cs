/*
 * Keeps one live Item instance per item Id, built from the ItemTypes prefabs; adding an Id that is
 * already held raises that instance's quantity instead of making a new one. Awake creates the
 * empty dictionary before Start. Start then either restores the contents through
 * PersistenceManager.LoadInventory, which calls back into LoadItem, or, when no save exists, adds
 * each StartingItemsIds entry through CreateItem. CreateItem writes the whole inventory to disk
 * after every change. LoadItem does not, so a restore does not rewrite the file it is reading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CharScreen;
using UnityEngine;

namespace Common
{
    public class Inventory : AbstarctEnablingSigleton<Inventory>
    {
        public Item[] ItemTypes;
        public int[] StartingItemsIds;
        private Dictionary<int, Item> _items;

        private void Awake()
        {
            _items = new Dictionary<int, Item>();
        }

        // Use this for initialization
        void Start()
        {
            // Two item types sharing an Id are refused.
            if (ItemTypes.Select(item => item.Id).Distinct().Count() != ItemTypes.Length)
            {
                throw new ArgumentException("Some item types have equal id!");
            }
            // A successful load skips the starting items entirely, even if the saved list is
            // empty.
            if (!PersistenceManager.LoadInventory(this))
            {
                foreach (int id in StartingItemsIds)
                {
                    CreateItem(id);
                }
            }
        }

        public void LoadItem(int id, int count)
        {
            if (_items.ContainsKey(id))
            {
                throw new ArgumentException("Trying to load already present item");
            }
            InstantiateItem(id);
            // The instance made above counts as one, so count 3 adds two increments. Count 0 or 1
            // adds none but still creates the item.
            for (int i = 0; i < count - 1; i++)
            {
                _items[id].IncrementQuantinty();
            }
        }

        public void CreateItem(int id)
        {
            if (_items.ContainsKey(id))
            {
                _items[id].IncrementQuantinty();
            }
            else
            {
                InstantiateItem(id);
            }
            PersistenceManager.SaveInventory(this);
        }

        private void InstantiateItem(int id)
        {
            // First throws if no prefab in ItemTypes has this id.
            Item itemType = ItemTypes.First(it => it.Id == id);
            Item instance = Instantiate(itemType);
            // Without a FoodPanel the instance is still kept, but hidden.
            if (FoodPanel.IsPresent())
            {
                instance.transform.SetParent(FoodPanel.GetInstance().transform, false);
            }
            else
            {
                instance.gameObject.SetActive(false);
            }
            _items.Add(id, instance.GetComponent<Item>());
        }

        public List<Item> GetItemInstaces()
        {
            return _items.Values.ToList();
        }

        public void RemoveItem(Item item)
        {
            // First throws if the item is not held. The whole entry is removed regardless of its
            // quantity, and nothing is saved here.
            int id = _items.First(pair => pair.Value.Equals(item)).Key;
            _items.Remove(id);
        }
    }
}
