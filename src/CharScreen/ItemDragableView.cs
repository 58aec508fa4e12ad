/*
 * Dragged copy of a food item. It follows the pointer, and on release does a point test at the
 * pointer's world position; if that hits a Character, the character consumes the parent item. The
 * view is destroyed in every case, and OnDestroy tells the parent item to remove it.
 */
using Common;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CharScreen {
    public class ItemDragableView : MonoBehaviour, IDragHandler, IEndDragHandler {
        private Item _parent;
        public void OnDrag(PointerEventData eventData) {
            transform.position = Input.mousePosition;
        }

        public void OnEndDrag(PointerEventData eventData) {
           Vector2 v1 = new Vector2(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y);
			// A zero direction with zero distance acts as a point test at v1.
			var res = (Physics2D.Raycast(v1, Vector2.zero, 0));
            if (!res) {
                Destroy(gameObject);
                return;
            }

            var character = res.collider.GetComponent<Character>();
            if (!character) {
                Destroy(gameObject);
                return;
            }
            
            character.ConsumeItem(_parent);
            Destroy(gameObject);
        }

        public void SetParentItem(Item item) {
            _parent = item;
        }

        private void OnDestroy() {
            if (_parent != null) {
                _parent.RemoveChildView();
            }
        }
    }
}
