// Stand-in for the Unity engine (not Unity's code): camera, renderers, textures, the webcam device,
// animator and its clips, particles and audio. Nothing is drawn: a sprite is a blank placeholder with a
// size, a read texture is blank, the animator records what it is told and plays clips that set values
// and fire events, and audio records what plays, so the host can show it.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);

        public static CameraCallback onPostRender;

        public float orthographicSize = 5;
        public RenderTexture targetTexture;

        public static Camera main =>
            Engine.SceneComponents(false).OfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.CompareTag("MainCamera"));

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        private float UnitsHigh => 2 * orthographicSize;
        private float UnitsWide => UnitsHigh * Screen.width / Screen.height;

        /// <summary>
        /// Always treats the camera as orthographic and unrotated, using only its position and
        /// orthographicSize; Unity also handles perspective projection and camera rotation.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(((p.x - c.x) / UnitsWide + 0.5f) * Screen.width,
                ((p.y - c.y) / UnitsHigh + 0.5f) * Screen.height, p.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var c = transform.position;
            return new Vector3(c.x + (s.x / Screen.width - 0.5f) * UnitsWide,
                c.y + (s.y / Screen.height - 0.5f) * UnitsHigh, c.z + s.z);
        }
    }

    public class Sprite : Object
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class Material : Object
    {
        public Texture mainTexture;
        private Vector2 _offset;

        /// <summary>
        /// The property name is ignored and the offset is only stored here; Unity sets the offset
        /// of the named texture property.
        /// </summary>
        public void SetTextureOffset(string propertyName, Vector2 offset) => _offset = offset;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        private Material _material;

        public Material material
        {
            get => _material ?? (_material = new Material());
            set => _material = value;
        }

        /// <summary>
        /// A plain renderer has zero-size bounds at its position here; Unity gives the world bounds
        /// of what the renderer draws.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;

        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                var size = sprite == null ? Vector2.zero : sprite.size;
                return new Bounds(transform.position, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
            }
        }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[2];
        public Color startColor = Color.white;
        public Color endColor = Color.white;

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
        public Vector3 GetPosition(int index) => _positions[index];
    }

    public enum TextAlignment
    {
        Left,
        Center,
        Right
    }

    public enum TextAnchor
    {
        MiddleCenter
    }

    public class TextMesh : Component
    {
        public string text = "";
        public float characterSize = 1;
        public TextAlignment alignment;
        public TextAnchor anchor;
        public Color color = Color.white;
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private readonly Color32[] _pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color32[width * height];
        }

        /// <summary>Nothing is rendered here, so the pixels read stay blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        /// <summary>
        /// Does nothing here; Unity uploads the texture's pixel changes to the graphics card.
        /// </summary>
        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int row = height - 1; row >= 0; row--)
            {
                raw.WriteByte(0);
                for (int col = 0; col < width; col++)
                {
                    var p = _pixels[row * width + col];
                    raw.Write(new[] {p.r, p.g, p.b, p.a}, 0, 4);
                }
            }
            var png = new MemoryStream();
            png.Write(new byte[] {137, 80, 78, 71, 13, 10, 26, 10}, 0, 8);
            var header = new List<byte>();
            header.AddRange(BigEndian(width));
            header.AddRange(BigEndian(height));
            header.AddRange(new byte[] {8, 6, 0, 0, 0});
            Chunk(png, "IHDR", header.ToArray());
            var compressed = new MemoryStream();
            using (var z = new ZLibStream(compressed, CompressionLevel.Optimal, true)) raw.WriteTo(z);
            Chunk(png, "IDAT", compressed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte[] BigEndian(int v) => new[] {(byte) (v >> 24), (byte) (v >> 16), (byte) (v >> 8), (byte) v};

        private static void Chunk(Stream s, string type, byte[] data)
        {
            s.Write(BigEndian(data.Length), 0, 4);
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(body, 0, body.Length);
            uint crc = 0xffffffff;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
            }
            s.Write(BigEndian((int) ~crc), 0, 4);
        }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is ignored here; Unity uses it as the depth buffer's bit count.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    /// <summary>Device stand-in: a front and a back camera that show the frame the host set.</summary>
    public class WebCamTexture : Texture
    {
        private static Color32[] _frame = Enumerable.Repeat(new Color32(255, 255, 255, 255), 240 * 240).ToArray();
        private static int _frameWidth = 240, _frameHeight = 240;

        public static WebCamDevice[] devices => new[]
        {
            new WebCamDevice {name = "Front Camera", isFrontFacing = true},
            new WebCamDevice {name = "Back Camera", isFrontFacing = false}
        };

        public string deviceName { get; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Always 0 and false here, whereas Unity reports the real device's rotation and mirroring.
        /// </summary>
        public int videoRotationAngle => 0;
        public bool videoVerticallyMirrored => false;
        public override int width => _frameWidth;
        public override int height => _frameHeight;

        public WebCamTexture() : this(devices[0].name, 0, 0, 0) { }

        /// <summary>
        /// The requested size and frame rate are ignored, and every instance shows the one frame
        /// the host set; Unity passes them to the device as requests.
        /// </summary>
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS) =>
            this.deviceName = deviceName;

        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
        public void Stop() => isPlaying = false;
        public Color32[] GetPixels32() => (Color32[]) _frame.Clone();

        /// <summary>Host call: what the cameras see from now on.</summary>
        public static void SetFrame(Color32[] pixels, int width, int height)
        {
            _frame = pixels;
            _frameWidth = width;
            _frameHeight = height;
        }
    }

    /// <summary>
    /// Records the triggers and parameter values it is given, for the host's show, and plays the clips
    /// of its controller: a trigger's clip once, then the clip of a bool that is true, else the idle one.
    /// </summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        [NonSerialized] private readonly List<string> _triggers = new List<string>();
        [NonSerialized] private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        [NonSerialized] private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        [NonSerialized] private AnimationClip _clip;
        [NonSerialized] private bool _once;
        [NonSerialized] private float _time;

        public void SetTrigger(string name)
        {
            _triggers.Add(name);
            if (runtimeAnimatorController != null && runtimeAnimatorController.clips.TryGetValue(name, out var clip)) Play(clip, true);
        }

        public void SetBool(string name, bool value) => _values[name] = _bools[name] = value;
        public void SetFloat(string name, float value) => _values[name] = value;

        /// <summary>Host call: what it got since the last call, then forgets it.</summary>
        public string TakeRecord()
        {
            var parts = _triggers.Concat(_values.Select(p => p.Key + "=" + (p.Value is float f ? f.ToString("0.##") : p.Value)));
            var text = string.Join(", ", parts);
            _triggers.Clear();
            _values.Clear();
            return text;
        }

        private void Play(AnimationClip clip, bool once)
        {
            _clip = clip;
            _once = once;
            _time = 0;
        }

        private AnimationClip Resting()
        {
            foreach (var b in _bools)
                if (b.Value && runtimeAnimatorController.clips.TryGetValue(b.Key, out var clip)) return clip;
            return runtimeAnimatorController.idle;
        }

        /// <summary>Engine call, each frame after Update: the clip plays on, sets its values and fires its events.</summary>
        internal void Tick(float deltaTime)
        {
            if (runtimeAnimatorController == null) return;
            if (!_once && _clip != Resting()) Play(Resting(), false);
            if (_clip == null) return;
            var from = _time;
            _time += deltaTime;
            _clip.Sample(gameObject, from, _time);
            if (_time < _clip.length) return;
            if (_once) Play(Resting(), false);
            else _time -= _clip.length;
        }
    }

    /// <summary>The animator controller asset, plain: a clip per trigger or bool name, and an idle clip.</summary>
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip idle;
        public readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
    }

    /// <summary>A clip: constant values set on fields of components while it plays, and events that call a method by name.</summary>
    public class AnimationClip : Object
    {
        private readonly List<(Type type, string property, AnimationCurve curve)> _curves = new List<(Type, string, AnimationCurve)>();
        private readonly List<AnimationEvent> _events = new List<AnimationEvent>();

        public float length { get; private set; }

        /// <summary>A value on the animated object itself: the relative path here is always "".</summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            _curves.Add((type, propertyName, curve));
            length = Math.Max(length, curve.end);
        }

        public void AddEvent(AnimationEvent evt)
        {
            _events.Add(evt);
            length = Math.Max(length, evt.time);
        }

        /// <summary>Sets the values on the animated object and fires the events from one time to the next.</summary>
        internal void Sample(GameObject go, float from, float to)
        {
            foreach (var (type, property, curve) in _curves)
            {
                var target = go.GetComponent(type);
                var field = type.GetField(property, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (target != null) field.SetValue(target, Convert.ChangeType(curve.value, field.FieldType));
            }
            foreach (var evt in _events.Where(e => e.time >= from && (e.time < to || to >= length)).ToList())
                Engine.SendToObject(go, evt.functionName);
        }
    }

    public class AnimationCurve
    {
        internal float end, value;

        /// <summary>
        /// timeStart is ignored, so the value holds from time 0; Unity's constant curve has keys at
        /// both timeStart and timeEnd.
        /// </summary>
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) =>
            new AnimationCurve {end = timeEnd, value = value};
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip lasts one second here; Unity reports the real length of the audio.
        /// </summary>
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        private bool _playing;
        private float _startTime;

        public bool isPlaying => _playing && clip != null && (loop || Time.realtimeSinceStartup - _startTime < clip.length);

        public void Play()
        {
            _playing = true;
            _startTime = Time.realtimeSinceStartup;
        }

        public void Stop() => _playing = false;
    }
}
