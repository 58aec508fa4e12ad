using Common;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Comic {
    public class Draggable : MonoBehaviour, IPointerDownHandler, IDragHandler, IEndDragHandler {
        private float _positionZ;

        private void Start() {
            // Captured once at Start; every drag restores this depth, since ScreenToWorldPoint
            // uses the pointer's zero z.
            _positionZ = this.transform.position.z;
        }

        public void OnPointerDown(PointerEventData eventData) {
            // Ignores touches when no ImageManager exists, for example outside the comic editor.
            if (!ImageManager.IsPresent()) {
                return;
            }

            ImageManager.GetInstance().SetFocus(this.transform);
            ComicManager.GetInstance().ShowControlPanel();
        }

        public void OnDrag(PointerEventData eventData) {
            if (Camera.main == null) {
                return;
            }

            transform.position = Camera.main.ScreenToWorldPoint(eventData.position);
            // Moves the converted point, which lies at the camera's depth, back to the saved depth
            // so the sticker stays at its original z.
            transform.position += Vector3.forward * (_positionZ - transform.position.z);
        }

        public void OnEndDrag(PointerEventData eventData) {
        }

        void Update() {
        }
    }
}
