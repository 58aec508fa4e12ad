using CharScreen;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Common
{
    /// <summary>
    /// A food item: the inventory keeps one instance per Id, and its quantity counts the units.
    /// Dragging it hands the drag to a copy of UiManager.ItemViewPrefab, which feeds on drop.
    /// </summary>
    public class Item : MonoBehaviour, IBeginDragHandler
    {
        public int Id;
        public int EnergyGain;
        public int ExpGain;
        public bool IsPremium;

        private int _quantity = 1;
        private ItemDragableView _childView;

        public int GetQuantity()
        {
            return _quantity;
        }

        public void IncrementQuantinty()
        {
            _quantity++;
        }

        /// <summary>
        /// Takes one unit; the last one also leaves the inventory and destroys the item.
        /// </summary>
        public void DecrementQuantity()
        {
            _quantity--;
            if (_quantity <= 0)
            {
                Inventory.GetInstance().RemoveItem(this);
                Destroy(gameObject);
            }
            UiManager.GetInstance().UpdateItemQuantity(this);
            PersistenceManager.SaveInventory(Inventory.GetInstance());
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _childView = Instantiate(UiManager.GetInstance().ItemViewPrefab, transform.root);
            _childView.SetParentItem(this);
            eventData.pointerDrag = _childView.gameObject;
        }

        public void RemoveChildView()
        {
            _childView = null;
        }
    }
}
