// The host: what the Unity player does around the game's scripts. It builds the scenes (Scenes.cs),
// runs frames and delivers the input that a person types on standard input, one command a line.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZXing;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Every scene builder is registered before the first scene loads, which is the one named by
    /// the first argument or "MechnicsScene". The loop ends when ReadLine returns null at the end
    /// of input. A failing command is reported with its first word, and the loop goes on.
    /// </summary>
    public static void Main(string[] args)
    {
        Scenes.RegisterAll();
        Engine.LoadSceneNow(args.Length > 0 ? args[0] : "MechnicsScene");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            try
            {
                Run(line.Trim());
            }
            catch (Exception e)
            {
                Console.WriteLine("Can't run '" + line.Trim().Split(' ')[0] + "': " + e.Message);
            }
        }
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same under any locale; bad text throws, and Main
    /// reports it.
    /// </summary>
    private static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Runs one typed command.</summary>
    public static void Run(string line)
    {
        // Splitting into at most three parts keeps the spaces in the last one: "drag Name 10 20"
        // gives "drag", "Name" and "10 20". A missing argument becomes "", which int.Parse and F
        // reject by throwing.
        var parts = line.Split(new[] {' '}, 3, StringSplitOptions.RemoveEmptyEntries);
        var arg = parts.Length > 1 ? parts[1] : "";
        switch (parts[0])
        {
            case "frames":
                // A count of zero or less runs no frames.
                for (int i = int.Parse(arg); i > 0; i--) Engine.Frame();
                break;
            case "sleep":
                // Waits in real time, then passes the same seconds to Time.AddRealtime.
                Thread.Sleep(TimeSpan.FromSeconds(F(arg)));
                Time.AddRealtime(F(arg));
                break;
            case "key":
                Input.Press(arg);
                break;
            case "release":
                Input.Release(arg);
                break;
            case "touch":
                // This needs exactly two numbers; with three, parts[2] holds "y z" and F throws.
                Input.TouchDown(new Vector2(F(arg), F(parts[2])));
                break;
            case "untouch":
                Input.TouchUp();
                break;
            case "mouse":
                Input.MouseDown(new Vector3(F(arg), F(parts[2])));
                break;
            case "unmouse":
                Input.MouseUp();
                break;
            case "click":
                var button = Find(arg)?.GetComponent<Button>();
                // Only an interactable button is clicked, and its listeners run through
                // Engine.Guard.
                if (button != null && button.interactable) Engine.Guard(button.onClick.Invoke);
                else Console.WriteLine("No clickable button " + arg);
                break;
            case "tap":
                Tap(Find(arg));
                break;
            case "drag":
                var xy = parts[2].Split(' ');
                Drag(Find(arg), new Vector2(F(xy[0]), F(xy[1])));
                break;
            case "type":
                // The text is everything after the object name, spaces included.
                Type(Find(arg), parts.Length > 2 ? parts[2] : "");
                break;
            case "qr":
                // The trimmed line minus its first two characters, "qr", keeps every word, so "qr
                // a b c" encodes "a b c".
                ShowQr(line.Substring(2).Trim());
                break;
            case "deny":
                if (arg == "camera") Application.webCamAllowed = false;
                else if (arg == "gallery") NativeGallery.permission = NativeGallery.Permission.Denied;
                else Console.WriteLine("Deny what: camera or gallery?");
                break;
            case "show":
                Show();
                break;
            default:
                Console.WriteLine("Unknown command: " + parts[0]);
                break;
        }
    }

    private static GameObject Find(string name)
    {
        // Returns the first object with the name among those FindObjectsOfType returns, which in
        // Unity leaves out inactive objects. Every caller stops on null.
        var found = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(go => go.name == name);
        if (found == null) Console.WriteLine("No active object " + name);
        return found;
    }

    /// <summary>
    /// Without a main camera, every point is (0, 0).
    /// </summary>
    private static Vector2 ScreenPoint(GameObject go) =>
        Camera.main != null ? (Vector2) Camera.main.WorldToScreenPoint(go.transform.position) : Vector2.zero;

    private static void Tap(GameObject go)
    {
        if (go == null) return;
        Engine.SendToObject(go, "OnMouseDown");
        var data = new PointerEventData {position = ScreenPoint(go)};
        // Each IPointerDownHandler runs in its own Guard, after the OnMouseDown message, at the
        // object's screen point.
        foreach (var handler in go.GetComponents<IPointerDownHandler>()) Engine.Guard(() => handler.OnPointerDown(data));
    }

    private static void Drag(GameObject go, Vector2 to)
    {
        if (go == null) return;
        var data = new PointerEventData {position = ScreenPoint(go), pointerDrag = go};
        Input.MovePointer(data.position);
        foreach (var handler in go.GetComponents<IBeginDragHandler>()) Engine.Guard(() => handler.OnBeginDrag(data));
        // A begin-drag handler may replace or clear pointerDrag, so it is read again here. When it
        // is null, no drag or end-drag call is made.
        var target = data.pointerDrag;
        if (target == null) return;
        // The pointer jumps straight to the target screen point: one OnDrag call, then OnEndDrag,
        // with no steps in between.
        data.position = to;
        Input.MovePointer(to);
        foreach (var handler in target.GetComponents<IDragHandler>()) Engine.Guard(() => handler.OnDrag(data));
        foreach (var handler in target.GetComponents<IEndDragHandler>()) Engine.Guard(() => handler.OnEndDrag(data));
    }

    private static void Type(GameObject go, string text)
    {
        if (go == null) return;
        // An InputField wins over a Slider. The value-changed event is invoked by hand after the
        // value is set, and an object with neither is left alone.
        if (go.GetComponent<InputField>() is InputField field)
        {
            field.text = text;
            Engine.Guard(() => field.onValueChanged.Invoke(text));
        }
        else if (go.GetComponent<Slider>() is Slider slider)
        {
            slider.value = F(text);
            Engine.Guard(() => slider.onValueChanged.Invoke(slider.value));
        }
    }

    /// <summary>The camera sees a QR code of the text from now on.</summary>
    private static void ShowQr(string text)
    {
        var writer = new BarcodeWriterPixelData
        {
            Format = BarcodeFormat.QR_CODE,
            Options = new ZXing.Common.EncodingOptions {Width = 240, Height = 240, Margin = 2}
        };
        var data = writer.Write(text);
        var pixels = new Color32[data.Width * data.Height];
        for (int i = 0; i < pixels.Length; i++)
            pixels[i] = new Color32(data.Pixels[i * 4 + 2], data.Pixels[i * 4 + 1], data.Pixels[i * 4], 255);
        WebCamTexture.SetFrame(pixels, data.Width, data.Height);
    }

    private static void Show()
    {
        Console.WriteLine("scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        foreach (var text in Object.FindObjectsOfType<Text>().Where(t => t.enabled))
            Console.WriteLine("  " + text.name + ": " + text.text);
        foreach (var animator in Object.FindObjectsOfType<Animator>())
        {
            var record = animator.TakeRecord();
            if (record.Length > 0) Console.WriteLine("  animator " + animator.name + ": " + record);
        }
        foreach (var source in Object.FindObjectsOfType<AudioSource>().Where(s => s.enabled && s.isPlaying))
            Console.WriteLine("  audio " + source.name + ": " + source.clip.name + " volume " + source.volume.ToString("0.##", CultureInfo.InvariantCulture));
    }
}
