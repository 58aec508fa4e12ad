/*
 * Runs the camera barcode scanner while enabled: enabling asks for webcam permission, builds the
 * scanner once, starts the camera and, when it is ready, shows its texture rotated and flipped for
 * the device. Update pumps the scanner and starts a scan once _restartTime has passed; a scan
 * stops the scanner, hands the value to QrManager and vibrates. Disabling destroys the scanner so
 * the next enable builds a fresh one.
 */
using System.Collections;
using BarcodeScanner;
using BarcodeScanner.Scanner;
using BarcodeScanner.Webcam;
using Common;
using UnityEngine;
using UnityEngine.UI;
using Handheld = UnityEngine.Handheld;
using Vector3 = UnityEngine.Vector3;

namespace MainScreen {
    public class QrScanner : MonoBehaviour {
        private WebCamTexture _materialMainTexture;
        private IScanner _scanner;
        /// <summary>
        /// Realtime timestamp after which Update starts a scan; zero means nothing is scheduled.
        /// </summary>
        private float _restartTime;

        private void Start() {
        }

        private void OnEnable() {
            StartCoroutine(InitScanner());
        }

        private IEnumerator InitScanner() {
            if (!Application.HasUserAuthorization(UserAuthorization.WebCam)) {
                yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
            }

            // Checked again because the request may be declined; without permission the QR manager
            // shows an error and setup stops.
            if (!Application.HasUserAuthorization(UserAuthorization.WebCam)) {
                QrManager.GetInstance().OnPermissionFailure();
                yield break;
            }

            var rawImage = GetComponent<RawImage>();

            if (_scanner == null) {
                var scannerSettings = new ScannerSettings();
                scannerSettings.WebcamRequestedHeight = (int) rawImage.rectTransform.rect.width;
                scannerSettings.WebcamRequestedWidth = (int) rawImage.rectTransform.rect.height;
                _scanner = new global::BarcodeScanner.Scanner.Scanner(scannerSettings);
            }

            _restartTime = 0;

            _scanner.Camera.Play();
            _scanner.OnReady += (sender, arg) => {
                rawImage.texture = _scanner.Camera.Texture;

                var cameraWebcam = ((UnityWebcam) _scanner.Camera).Webcam;
                var rotationAngle = CameraHelper.GetRotationAngle(cameraWebcam);
                rawImage.transform.eulerAngles += Vector3.forward * rotationAngle;

                var flip = CameraHelper.GetFlip(cameraWebcam, Application.platform != RuntimePlatform.Android);
                // On Android the flip result is inverted again; a flipped image is drawn with a
                // uvRect height of -1, mirroring it vertically.
                if (Application.platform == RuntimePlatform.Android) {
                    flip = !flip;
                }

                if (flip) {
                    rawImage.uvRect = new Rect(0, 1, 1, -1);
                }
                
                // Setting the current time schedules the first scan for the next Update.
                _restartTime = Time.realtimeSinceStartup;
            };
        }


        private void StartScanner() {
            _scanner.Scan((barCodeType, barCodeValue) => {
                _scanner.Stop();
                Debug.Log("scanned: " + barCodeValue);
                QrManager.GetInstance().ProcessQrCode(barCodeValue);
                _restartTime += Time.realtimeSinceStartup + 1f;
                Handheld.Vibrate();
            });
        }

        private void OnDisable() {
            if (_scanner != null) {
                _scanner.Destroy();
            }
            _scanner = null;
        }

        private void Update() {
            if (_scanner != null) {
                _scanner.Update();
            }

            // Resetting to zero after starting keeps a scan from being started every frame.
            if (_restartTime > 0 && _restartTime < Time.realtimeSinceStartup) {
                StartScanner();
                _restartTime = 0;
            }
        }
    }
}
