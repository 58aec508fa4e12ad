/*
 * Animated fill bar: UpdateBar sets a target that Update approaches at FillSpeed per second, and
 * UpdateBarImmideatly jumps straight to it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CharScreen {
    public class UiBar : MonoBehaviour {

        public float FillSpeed = 1.0f;
        public Image ImageToFill;

        private float _targetFillFactor = 1f;

        public void UpdateBar(float newFillFactor) {
            _targetFillFactor = newFillFactor;
        }

        public void UpdateBarImmideatly(float newFillFactor) {
            ImageToFill.fillAmount = newFillFactor;
            _targetFillFactor = newFillFactor;
        }

        private void Update() {
            // Within 0.01 of the target, the fill snaps to it.
            if (Math.Abs(ImageToFill.fillAmount - _targetFillFactor) > 0.01) {
                var dx = Math.Sign(_targetFillFactor - ImageToFill.fillAmount);
                // point is the progress from the end the bar moves away from: the fill when
                // rising, 1 - fill when falling, and Lerp maps it back. For example, fill 0.8
                // falling with speed 1 and dt 0.1 gives point 0.2, next 0.3, and Lerp(1, 0, 0.3) =
                // 0.7.
                var point = dx > 0 ? ImageToFill.fillAmount : 1f - ImageToFill.fillAmount;

                var nextValue = point + FillSpeed * Time.deltaTime;

                ImageToFill.fillAmount = Mathf.Lerp(dx > 0 ? 0 : 1, dx > 0 ? 1 : 0, nextValue);
                // A step longer than the distance left stops at the target instead of passing it.
                ImageToFill.fillAmount = dx > 0
                    ? Math.Min(ImageToFill.fillAmount, _targetFillFactor)
                    : Math.Max(ImageToFill.fillAmount, _targetFillFactor);
            } else {
                ImageToFill.fillAmount = _targetFillFactor;
            }
        }
    }
}
