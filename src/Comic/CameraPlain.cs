/*
 * After each enable, waits for a new touch or any key press, asks ComicManager for a photo once,
 * then ignores input until enabled again.
 */
using Common;
using UnityEngine;

namespace Comic {
    public class CameraPlain : MonoBehaviour {

        private bool _stopped;
        
        private void OnEnable()
        {
            _stopped = false;
        }
        void Start () {
        
        }
	
        // Update is called once per frame
        void Update ()
        {
            if (_stopped) {
                return;
            }
            // && binds tighter than ||, so any key press counts on its own.
            if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began ||
                Input.anyKeyDown) {
                AbstarctEnablingSigleton<ComicManager>.GetInstance().TakePhoto();
                _stopped = true;
            }
        }
    }
}
