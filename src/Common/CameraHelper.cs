/*
 * Turns webcam metadata into the rotation and mirroring that are applied to the camera background.
 */
using UnityEngine;

namespace Common {
    public class CameraHelper {
        public static int GetRotationAngle(WebCamTexture webCam) {
            if (Application.platform == RuntimePlatform.Android) {
                // For example, angle 90 with vertical mirroring gives 90 - 90 + 180 = 180, while
                // other platforms always get 0.
                return webCam.videoRotationAngle - 90 + (webCam.videoVerticallyMirrored ? 180 : 0);
            }

            return 0;
        }

        public static bool GetFlip(WebCamTexture webCam, bool isFrontal) {
            bool videoVerticallyMirrored = webCam.videoVerticallyMirrored;
            if (Application.platform == RuntimePlatform.Android) {
                // Frontal cameras use the mirror flag as it is and rear cameras use its negation,
                // on every platform.
                return isFrontal ? videoVerticallyMirrored : !videoVerticallyMirrored;
            }
            return isFrontal ? videoVerticallyMirrored : !videoVerticallyMirrored;
        }
    }
}
