// Stand-in for the barcode scanner library's missing parts (not its code), written from the
// callers: the scanner opens the camera through UnityWebcam, reports OnReady once the camera plays,
// and while scanning decodes the camera's frames with the project's parser.
using System;
using BarcodeScanner.Parser;
using BarcodeScanner.Webcam;
using UnityEngine;

namespace BarcodeScanner
{
    public interface IParser
    {
        ParserResult Decode(Color32[] colors, int width, int height);
    }

    public class ParserResult
    {
        public string Type { get; }
        public string Value { get; }

        public ParserResult(string type, string value)
        {
            Type = type;
            Value = value;
        }
    }

    public class ScannerSettings
    {
        public bool ParserAutoRotate = true;
        public bool ParserTryInverted = true;
        public bool ParserTryHarder = false;
        public int WebcamRequestedWidth = 512;
        public int WebcamRequestedHeight = 512;
    }

    public interface IWebcam
    {
        Texture Texture { get; }
        void Play();
        void Stop();
        bool IsReady();
        Color32[] GetPixels();
        int Width { get; }
        int Height { get; }
    }

    public interface IScanner
    {
        IWebcam Camera { get; }
        event EventHandler OnReady;
        void Scan(Action<string, string> callback);
        void Stop();
        void Update();
        void Destroy();
    }
}

namespace BarcodeScanner.Webcam
{
    public class UnityWebcam : IWebcam
    {
        public WebCamTexture Webcam { get; }

        public UnityWebcam(ScannerSettings settings) =>
            Webcam = new WebCamTexture(WebCamTexture.devices[WebCamTexture.devices.Length - 1].name,
                settings.WebcamRequestedWidth, settings.WebcamRequestedHeight, 30);

        public Texture Texture => Webcam;
        public void Play() => Webcam.Play();
        public void Stop() => Webcam.Stop();
        public bool IsReady() => Webcam.isPlaying;
        public Color32[] GetPixels() => Webcam.GetPixels32();
        public int Width => Webcam.width;
        public int Height => Webcam.height;
    }
}

namespace BarcodeScanner.Scanner
{
    public class Scanner : IScanner
    {
        private readonly IParser _parser;
        private Action<string, string> _callback;
        private bool _ready;

        public IWebcam Camera { get; }
        public event EventHandler OnReady;

        public Scanner(ScannerSettings settings)
        {
            _parser = new ZXingParser(settings);
            Camera = new UnityWebcam(settings);
        }

        public void Scan(Action<string, string> callback) => _callback = callback;
        public void Stop() => _callback = null;

        public void Update()
        {
            if (!_ready && Camera.IsReady())
            {
                _ready = true;
                OnReady?.Invoke(this, EventArgs.Empty);
            }
            if (!_ready || _callback == null) return;
            var result = _parser.Decode(Camera.GetPixels(), Camera.Width, Camera.Height);
            if (result != null) _callback(result.Type, result.Value);
        }

        public void Destroy()
        {
            _callback = null;
            Camera.Stop();
        }
    }
}
