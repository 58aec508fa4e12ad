/*
 * Makes the camera follow Target with a lag: it starts level with the target's height, then each
 * frame moves by the offset to the target times FlowSpeed, on unlocked axes only. It moves only
 * when that step is longer than Threshold, and never backward on an unlocked axis.
 */
using UnityEngine;

namespace CatGame {
    public class CameraFlow : MonoBehaviour {
        public Transform Target;
        public float FlowSpeed;
        public Vector2 Threshold;
        public bool LockX = true;
        public bool LockY = false;

        private Vector2 _lockVector;

        private void Start() {
            transform.position = new Vector3(transform.position.x, Target.position.y, transform.position.z);
            // A locked axis gets factor 0 and an unlocked one gets 1, so Scale removes movement
            // along locked axes.
            _lockVector = new Vector3(LockX ? 0 : 1, LockY ? 0 : 1);
        }

        private void Update() {
            var pos = Target.position;
            // The Vector3 offset turns into a Vector2 here, dropping z. For example, an offset of
            // (0, 4) with FlowSpeed 0.1 gives a step of (0, 0.4).
            Vector2 togo = (pos - transform.position) * FlowSpeed;
            togo.Scale(_lockVector);

            // A negative step on any unlocked axis skips the whole frame, so the camera never
            // moves left or down along it.
            if (!LockX && togo.x < 0) {
                return;
            }
            
            if (!LockY && togo.y < 0) {
                return;
            }
            
            var newPos = transform.position;
            if (togo.magnitude > Threshold.magnitude && togo.magnitude > 0) {
                newPos += new Vector3(togo.x, togo.y);
            }

            transform.position = newPos;
        }
    }
}
