/*
 * Manages the one sticker being edited: it marks the sticker with a pointer object, lifts it above
 * the other stickers, and scales, flips, rotates or deletes it on request. SetFocus has to run
 * before any edit method, because those methods use the focused transform without a null check.
 * Sorting orders grow by one per focus, starting from the highest order found on enable.
 */
using System;
using System.Linq;
using Common;
using UnityEngine;

namespace Comic {
    public class ImageManager : AbstarctEnablingSigleton<ImageManager> {
        public GameObject Pointer;
        private Transform _focus;
        private GameObject _focusPointer;
        private int _orderInLayer;

        private void OnEnable() {
            Draggable[] draggables = FindObjectsOfType<Draggable>();
            if (draggables.Length == 0) {
                _orderInLayer = 1;
                return;
            }

            // Starts from the topmost existing sticker so newly focused ones draw above it, and
            // every Draggable needs a SpriteRenderer for this to work.
            _orderInLayer = draggables.Max(draggable => draggable.GetComponent<SpriteRenderer>().sortingOrder);
        }



        public void ClearFocus() {
            if (_focusPointer != null) {
                Destroy(_focusPointer.gameObject);
            }

            _focus = null;
        }

        public void SetFocus(Transform focus) {
            ClearFocus();
            _focus = focus;
            // With _orderInLayer at 3, the sticker gets 4, the counter becomes 4, and the pointer
            // gets 5 so it draws above the sticker.
            _focus.GetComponent<SpriteRenderer>().sortingOrder = _orderInLayer + 1;
            _orderInLayer++;
            _focusPointer = Instantiate(Pointer, _focus);
            _focusPointer.transform.localPosition = new Vector3(0, 0, 1);
            _focusPointer.GetComponent<SpriteRenderer>().sortingOrder = _orderInLayer + 1;
        }

        public float DeltaScale = 0.1f;

        public void ScaleDown() {
            var sign = signX();
            // x moves by the sign, so a mirrored sticker shrinks as well: x -1 with step 0.1
            // becomes -0.9 while y goes from 1 to 0.9.
            _focus.transform.localScale -= new Vector3(sign, 1, 0) * DeltaScale;
            CheckScale();
        }

        public void ScaleUp() {
            var sign = signX();
            _focus.transform.localScale += new Vector3(sign, 1, 0) * DeltaScale;
            CheckScale();
        }

        public float MinScale = 0.15f;
        public float MaxScale = 3f;

        private void CheckScale() {
            var currentScale = _focus.transform.localScale.x;
            var sign = signX();
            // Only the magnitude of x is checked; when it is out of range, both axes are set to
            // the limit, the mirror sign is kept and z is set to 1.
            if (Math.Abs(currentScale) < MinScale) {
                _focus.transform.localScale = new Vector3(sign * MinScale, MinScale, 1);
            }
            
            if (Math.Abs(currentScale) > MaxScale) {
                _focus.transform.localScale = new Vector3(sign * MaxScale, MaxScale, 1);
            }
            
        }

        private int signX() {
            var curScaleX = _focus.transform.localScale.x;
            var signX = Math.Sign(curScaleX);
            // A zero x counts as positive, so scaling can still move away from zero.
            return signX == 0 ? 1 : signX;
        }

        public void Flip() {
            _focus.transform.localScale = new Vector3(
                - _focus.transform.localScale.x,
                _focus.transform.localScale.y,
                _focus.transform.localScale.z
            );
        }

        public float DeltaRotation = 15;

        public void RotateCW() {
            // RotateCW turns by minus DeltaRotation degrees around z, and RotateCCW by plus
            // DeltaRotation.
            _focus.transform.Rotate(Vector3.forward, -DeltaRotation);
        }

        public void RotateCCW() {
            _focus.transform.Rotate(Vector3.forward, DeltaRotation);
        }

        public void Delete() {
            Destroy(_focus.gameObject);
            Apply();
        }

        public void Apply() {
            ClearFocus();
            ComicManager.GetInstance().ShowStickerPanel();
        }
    }
}
