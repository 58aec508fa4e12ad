/*
 * Runs the comic photo screen: a live front or rear camera feed is shown on a background object,
 * frozen as a photo, decorated with stickers, and then saved or shared as a screenshot. OnEnable
 * checks gallery permission and starts InitCamera, which asks for camera access and binds the feed
 * to the background material. Update then rotates and mirrors the background every frame to follow
 * the feed's orientation. Switching cameras goes through Clear and a fresh OnEnable. Save and
 * Share send the main camera into a RenderTexture and read it back in a one-shot
 * Camera.onPostRender handler.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Common;
using UnityEngine;
using UnityEngine.UI;

namespace Comic {
    public class ComicManager : AbstarctEnablingSigleton<ComicManager> {
        private static readonly string _imageIndexKey = "IMAGE_INDEX";
        private static readonly string _albumName = "Прилипалы";
        private static readonly string _imgPrefix = "Комикс ";

        public Transform ComicBg;
        public Transform StickerPanel;
        public Transform ControlPanel;
        public string ShareSubject;
        public string ShareTitle;
        [TextArea]
        public string ShareText;
        [TextArea]
        public string PermissionErrorText;
        private WebCamTexture _webCam;
        private RenderTexture _texture;
        /// <summary>
        /// Holds the facing the user asked for; after InitCamera it holds the facing actually
        /// opened, and Close sets it back to frontal.
        /// </summary>
        private bool _isFrontalCamera = true;
        private Vector3 _initialRotation = Vector3.zero;
        /// <summary>
        /// Update and flipComicBg work relative to these starting values, and Clear restores them.
        /// </summary>
        private Vector3 _inititalBgScale;

        private Text _debugText;

        private void Start() {
            // Only an active child Text named debug_text is found; when there is none, every debug
            // write is skipped.
            _debugText = GetComponentsInChildren<Text>().FirstOrDefault(t => t.name.Equals("debug_text"));
            this._initialRotation = this.ComicBg.transform.eulerAngles;
            _inititalBgScale = ComicBg.transform.localScale;
        }

        private void logCamera() {
            if (_debugText == null) {
                return;
            }

            _debugText.text = "angle =" + this._webCam.videoRotationAngle + " shouldBeFlipped = " +
                              this._webCam.videoVerticallyMirrored;
        }

        private void OnEnable() {
            if (NativeGallery.CheckPermission() == NativeGallery.Permission.Denied) {
                OnPermissionFailure();
                return;
            }

            // Child 0 is the same object TakePhoto shows, so it stays hidden while the live feed
            // runs.
            transform.GetChild(0).gameObject.SetActive(false);
            StartCoroutine(InitCamera());
        }

        private void OnPermissionFailure() {
            LayerManager.GetInstance().ShowErrorScreen(PermissionErrorText, null);
            Debug.LogError("Cannot save comic due to permission error");
        }

        private IEnumerator InitCamera() {
            // Access is requested only when not yet granted, and the second check handles a user
            // who refuses.
            if (!Application.HasUserAuthorization(UserAuthorization.WebCam)) {
                yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
            }

            if (!Application.HasUserAuthorization(UserAuthorization.WebCam)) {
                OnPermissionFailure();
                yield break;
            }

            ComicBg.gameObject.SetActive(false);
            ComicBg.gameObject.SetActive(true);


            // Passing the flag as both argument and out parameter stores the facing actually
            // opened, so it flips when no device of the wanted facing exists.
            this._webCam = GetWebCam(this._isFrontalCamera, out this._isFrontalCamera);
            Renderer bgRender = ComicBg.GetComponent<Renderer>();
            this._webCam.Play();
            bgRender.material.mainTexture = this._webCam;

            // Captured again so later restores use the values from this camera session.
            this._initialRotation = this.ComicBg.transform.eulerAngles;
            _inititalBgScale = ComicBg.transform.localScale;
        }

        private void flipComicBg(bool flip) {
            if (_debugText != null) {
                _debugText.text = _debugText.text + " curFlip = " + flip;
            }

            // Only z takes a sign from flip; x and y keep their current values.
            var localScale = ComicBg.transform.localScale;
            ComicBg.transform.localScale = 
                new Vector3(localScale.x, localScale.y, 
                    flip ? -_inititalBgScale.z : _inititalBgScale.z);
        }

        private static WebCamTexture GetWebCam(bool isFrontal, out bool res) {
            // Defaults to the opposite facing, which is what the caller gets when no device
            // matches.
            res = !isFrontal;
            var devices = WebCamTexture.devices;

            // When any device name contains Remote, only those devices are considered.
            if (devices.Any(d => d.name.Contains("Remote"))) {
                devices = WebCamTexture.devices.Where(d => d.name.Contains("Remote")).ToArray();
            }
            foreach (var device in devices) {
                if (device.isFrontFacing == isFrontal) {
                    res = isFrontal;
                    // Asks for 1920x1080 at 30 frames per second; these are requested values, and
                    // the device may deliver another size.
                    return new WebCamTexture(device.name, 1920, 1080, 30);
                }
            }

            Debug.LogWarning("Unable to get desired camera. isFrontal = " + isFrontal);
            return new WebCamTexture();
        }

        public void SetCamera(bool isFrontal) {
            // The group holding the background is enabled first, and the camera is restarted only
            // when the facing actually changes.
            LayerManager.GetInstance().EnableCharGroup(ComicBg.parent.gameObject);
            if (_isFrontalCamera != isFrontal) {
                this.switchCamera();
            }
        }

        public void switchCamera() {
            this._isFrontalCamera = !this._isFrontalCamera;
            // Clear stops and destroys the current feed and removes every sticker before OnEnable
            // opens the other camera.
            Clear();
            OnEnable();
        }

        private void Update() {
            // A paused feed after TakePhoto is not playing, so the photo keeps its last
            // orientation.
            if (this._webCam == null || !this._webCam.isPlaying) {
                return;
            }

            logCamera();
            // The angle is added to the stored starting rotation each frame instead of to the
            // current one, so rotation does not pile up from frame to frame.
            this.ComicBg.transform.eulerAngles = this._initialRotation +
                                                 Vector3.left * CameraHelper.GetRotationAngle(_webCam);
            flipComicBg(CameraHelper.GetFlip(_webCam, this._isFrontalCamera));
        }

        public void SpawnImage(Draggable image) {
            // The sticker is parented next to the background at local z 1, then focused, and the
            // control panel is shown.
            Draggable spawned = Instantiate(image, ComicBg.parent);
            spawned.transform.localPosition = new Vector3(0, 0, 1);
            ImageManager.GetInstance().SetFocus(spawned.transform);
            ShowControlPanel();
        }

        public void ShowStickerPanel() {
            ControlPanel.gameObject.SetActive(false);
            StickerPanel.gameObject.SetActive(true);
        }

        public void ShowControlPanel() {
            ControlPanel.gameObject.SetActive(true);
            StickerPanel.gameObject.SetActive(false);
        }

        public void TakePhoto() {
            if (this._webCam == null) {
                return;
            }

            // Pausing leaves the last frame on the background as the photo.
            this._webCam.Pause();
            transform.GetChild(0).gameObject.SetActive(true);
            ShowStickerPanel();
        }

        public void Save() {
            SetRenderTexture();
            // Capture does not happen here; SaveOnRender runs after the next camera render, once
            // the RenderTexture holds the frame.
            Camera.onPostRender += SaveOnRender;
        }

        public void Close() {
            Clear();
            this._isFrontalCamera = true;
            LayerManager.GetInstance().EnableMainScreen();
        }

        private void Clear() {
            flipComicBg(false);
            // The full scale is reset after the flip because flipComicBg keeps the current x and
            // y.
            ComicBg.transform.localScale = _inititalBgScale;
            ComicBg.transform.eulerAngles = this._initialRotation;

            if (_webCam != null) {
                this._webCam.Stop();
                Destroy(this._webCam);
            }

            // Inactive stickers are included, so none survive a camera switch or close.
            foreach (Draggable image in ComicBg.parent.GetComponentsInChildren<Draggable>(true)) {
                Destroy(image.gameObject);
            }
        }

        private int GetLastImageIndex() {
            // PlayerPrefs returns 0 when the key was never set.
            return PlayerPrefs.GetInt(_imageIndexKey);
        }

        private void SetLastImageIndex(int index) {
            PlayerPrefs.SetInt(_imageIndexKey, index);
        }

        public void SaveOnRender(Camera cam) {
            // Unsubscribing first makes the handler run only once per Save.
            Camera.onPostRender -= SaveOnRender;
            
            Texture2D image = GetImage(cam);
            // An empty or null error means success; any other error is only logged.
            NativeGallery.SaveImageToGallery(image, _albumName, GetFileName(), error => {
                if (string.IsNullOrEmpty(error)) {
                    return;
                }

                Debug.LogError("Unable to save image. Error: " + error);
            });

            Destroy(image);
        }

        private static Texture2D GetImage(Camera cam) {
            // Pixels are read from the target the camera has just drawn into; clearing
            // targetTexture afterwards returns the camera to screen rendering before the texture
            // is destroyed.
            var renderTexture = cam.targetTexture;
            var image = new Texture2D(renderTexture.width, renderTexture.height);
            image.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
            image.Apply();
            cam.targetTexture = null;
            Destroy(renderTexture);
            return image;
        }

        private static string GetFileName() {
            // The name is the fixed prefix plus the local time to the second, so two saves within
            // the same second get the same name.
            return _imgPrefix + DateTime.Now.ToString("yyyyMMddHHmmss") + ".png";
        }


        /// <summary>
        /// Основано на https://docs.unity3d.com/ScriptReference/Camera.OnPostRender.html
        /// </summary>
        public void Share() {
            SetRenderTexture();
            Camera.onPostRender += ShareOnRender;
        }

        private static void SetRenderTexture() {
            // The texture is screen-sized with a 24-bit depth buffer, so the captured image has
            // the screen's dimensions.
            RenderTexture renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
            Camera.main.targetTexture = renderTexture;
        }

        public void ShareOnRender(Camera cam) {
            Camera.onPostRender -= ShareOnRender;

            Texture2D image = GetImage(cam);

            // if we write to Application.persistentDataPath, Android share menu saves image to external storage, looks
            // like a bug in Unity. So, we can share any image that we want, why not write to temporaryCachePath?
            var path = System.IO.Path.Combine(Application.temporaryCachePath, "shared img.png");
            // Because the file name is fixed, each share overwrites the previous image in the
            // cache.
            File.WriteAllBytes(path, image.EncodeToPNG());
            new NativeShare().AddFile( path ).SetText( ShareText ).
                SetTitle(ShareTitle).SetSubject( ShareSubject ).Share();
            Destroy(image);
        }
    }
}
