// Stand-in for the Unity engine (not Unity's code): time, input, screen, application, player
// preferences, logging, device facts and JSON, as the game's scripts call them. The host sets the
// input through the Press/Release/Mouse/Touch calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = Engine.FrameTime;
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }

        /// <summary>Host call: real time that passed outside the frames (the host's sleep).</summary>
        public static void AddRealtime(float seconds) => realtimeSinceStartup += seconds;
    }

    public enum KeyCode
    {
        None,
        Space,
        A,
        D
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        private static readonly HashSet<string> Held = new HashSet<string>();
        private static readonly HashSet<string> Down = new HashSet<string>();
        private static readonly List<Action> Pending = new List<Action>();
        private static bool _mouseHeld, _mouseDown, _mouseUp;
        private static readonly List<Touch> Touches = new List<Touch>();

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key) => Held.Contains(key.ToString().ToLowerInvariant());
        public static bool GetKey(string name) => Held.Contains(name);
        /// <summary>
        /// Only "Jump", read from the space key, is set up; other names give false here, while
        /// Unity throws for a button not set up in its Input Manager.
        /// </summary>
        public static bool GetButton(string buttonName) => buttonName == "Jump" && Held.Contains("space");
        public static bool anyKey => Held.Count > 0 || _mouseHeld;
        public static bool anyKeyDown => Down.Count > 0 || _mouseDown;
        /// <summary>
        /// Only button 0 exists here, so other buttons always give false.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && _mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && _mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && _mouseUp;
        public static Touch[] touches => Touches.ToArray();
        public static int touchCount => Touches.Count;
        public static Touch GetTouch(int index) => Touches[index];

        /// <summary>Host calls: take effect at the start of the next frame.</summary>
        public static void Press(string key) => Pending.Add(() =>
        {
            if (Held.Add(key)) Down.Add(key);
        });

        public static void Release(string key) => Pending.Add(() => Held.Remove(key));

        public static void MouseDown(Vector3 point) => Pending.Add(() =>
        {
            mousePosition = point;
            _mouseDown = !_mouseHeld;
            _mouseHeld = true;
        });

        public static void MouseUp() => Pending.Add(() =>
        {
            _mouseUp = _mouseHeld;
            _mouseHeld = false;
        });

        public static void TouchDown(Vector2 point) => Pending.Add(() =>
        {
            Touches.Clear();
            Touches.Add(new Touch {position = point, phase = TouchPhase.Began});
        });

        /// <summary>
        /// A lifted touch is dropped at once with no Ended phase, and no touch ever reaches Moved;
        /// Unity reports Moved while a finger moves and Ended in the frame it lifts.
        /// </summary>
        public static void TouchUp() => Pending.Add(Touches.Clear);

        /// <summary>Host call: the pointer is at this point now (a drag moves it).</summary>
        public static void MovePointer(Vector3 point) => mousePosition = point;

        internal static void BeginFrame()
        {
            foreach (var action in Pending.ToList()) action();
            Pending.Clear();
        }

        internal static void EndFrame()
        {
            Down.Clear();
            _mouseDown = _mouseUp = false;
            for (int i = 0; i < Touches.Count; i++)
                Touches[i] = new Touch {position = Touches[i].position, phase = TouchPhase.Stationary};
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait size here; Unity gives the real screen's size.
        /// </summary>
        public static int width => 720;
        public static int height => 1280;
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android
    }

    public enum UserAuthorization
    {
        WebCam
    }

    public static class Application
    {
        /// <summary>Device stand-in: whether the person allows the camera.</summary>
        public static bool webCamAllowed = true;

        public static string persistentDataPath =>
            Environment.GetEnvironmentVariable("GAME_DATA") is string path && path.Length > 0
                ? path
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");

        public static string temporaryCachePath => Directory.CreateDirectory(Path.Combine(persistentDataPath, "cache")).FullName;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => "1.0";
        /// <summary>
        /// Prints the address instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
        public static bool HasUserAuthorization(UserAuthorization mode) => mode == UserAuthorization.WebCam && webCamAllowed;
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) => new AsyncOperation();
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _values;
        private static string _loadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        private static Dictionary<string, string> Values
        {
            get
            {
                if (_values != null && _loadedFrom == FilePath) return _values;
                _loadedFrom = FilePath;
                _values = File.Exists(FilePath)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                    : new Dictionary<string, string>();
                return _values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void SetInt(string key, int value) => Values[key] = "i" + value.ToString(CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => Values[key] = "f" + value.ToString("R", CultureInfo.InvariantCulture);
        public static void SetString(string key, string value) => Values[key] = "s" + value;

        private static string Get(string key, char type) =>
            Values.TryGetValue(key, out var v) && v.Length > 0 && v[0] == type ? v.Substring(1) : null;

        public static int GetInt(string key, int defaultValue = 0) =>
            Get(key, 'i') is string v ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0) =>
            Get(key, 'f') is string v ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        /// <summary>
        /// Prints only the type name and message, without the stack trace Unity logs.
        /// </summary>
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception.GetType().Name + ": " + exception.Message);
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Environment.MachineName;
        public static int graphicsDeviceID => 0x1d01;
        public static int graphicsDeviceVendorID => 0x10de;
    }

    public static class Handheld
    {
        public static void Vibrate() => Console.WriteLine("Vibrate");
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        /// <summary>
        /// Draws nothing here; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Only components in the scene are found here; Unity also returns loaded assets and
        /// prefabs that are not in a scene.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.SceneComponents(true).OfType<T>().ToArray();
    }

    /// <summary>Unity's JSON rules: public and [SerializeField] fields of [Serializable] types, enums as numbers.</summary>
    public static class JsonUtility
    {
        private static IEnumerable<FieldInfo> Fields(Type t) =>
            t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Supported(f.FieldType));

        private static bool Supported(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || (t.IsArray && Supported(t.GetElementType())) ||
            (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Supported(t.GetGenericArguments()[0])) ||
            (!t.IsGenericType && t.IsSerializable && t.IsClass && !t.IsArray && t != typeof(DateTime));

        public static string ToJson(object obj)
        {
            var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions {Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping}))
                WriteObject(writer, obj);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        private static void WriteObject(Utf8JsonWriter w, object obj)
        {
            w.WriteStartObject();
            foreach (var f in Fields(obj.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType);
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, object value, Type type)
        {
            if (type == typeof(string)) w.WriteStringValue((string) value ?? "");
            else if (type == typeof(bool)) w.WriteBooleanValue((bool) value);
            else if (type.IsPrimitive || type.IsEnum) w.WriteRawValue(Convert.ToString(type.IsEnum ? Convert.ToInt64(value) : value, CultureInfo.InvariantCulture));
            else if (typeof(IList).IsAssignableFrom(type))
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                w.WriteStartArray();
                foreach (var item in (IList) value ?? new object[0]) WriteValue(w, item, element);
                w.WriteEndArray();
            }
            else WriteObject(w, value ?? New(type));
        }

        private static object New(Type type) =>
            type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) is ConstructorInfo c
                ? c.Invoke(null)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);

        public static T FromJson<T>(string json)
        {
            using (var doc = JsonDocument.Parse(json))
                return (T) ReadObject(doc.RootElement, typeof(T));
        }

        private static object ReadObject(JsonElement e, Type type)
        {
            var obj = New(type);
            foreach (var f in Fields(type))
                if (e.TryGetProperty(f.Name, out var v))
                    f.SetValue(obj, ReadValue(v, f.FieldType));
            return obj;
        }

        private static object ReadValue(JsonElement v, Type type)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return v.GetString();
            if (type == typeof(bool)) return v.GetBoolean();
            if (type.IsEnum) return Enum.ToObject(type, v.GetInt64());
            if (type.IsPrimitive) return Convert.ChangeType(v.GetDecimal(), type, CultureInfo.InvariantCulture);
            if (type.IsArray || type.IsGenericType)
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = v.EnumerateArray().Select(i => ReadValue(i, element)).ToList();
                if (type.IsArray)
                {
                    var array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList) Activator.CreateInstance(type);
                foreach (var item in items) list.Add(item);
                return list;
            }
            return ReadObject(v, type);
        }
    }
}
