// Stand-in for the Unity engine (UnityEngine runtime services): time, screen, application, log, input,
// resources from src/Resources, assets as kept values, cameras and renderers without drawing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine.Tilemaps;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Game time: each frame adds deltaTime, so a run is the same every time.</summary>
        public static float time { get; internal set; }
        /// <summary>
        /// The step is fixed at one sixtieth of a second unless the engine code here sets it, but
        /// Unity measures deltaTime from the real length of each frame.
        /// </summary>
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        /// <summary>Unity's data folder; the player and the tests may point it elsewhere.</summary>
        public static string dataPath { get; set; } = Path.Combine(Engine.FindCheckout(), "src");

        public static void OpenURL(string url)
        {
            // The address is recorded and printed instead of opened, while Unity hands it to the
            // system's default handler.
            Engine.OpenedUrls.Add(url);
            Console.WriteLine("OpenURL: " + url);
        }

        /// <summary>
        /// Only a flag is set here, but Unity's Quit closes the player.
        /// </summary>
        public static void Quit() => Engine.QuitRequested = true;

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        static void Write(LogType type, string message, string stackTrace)
        {
            Console.WriteLine(type == LogType.Log ? message : "[" + type + "] " + message);
            Application.Raise(message, stackTrace, type);
        }

        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null", "");
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null", "");
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null", Environment.StackTrace);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args), "");
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + (Environment.GetEnvironmentVariable("UNITY_STACK") != null ? exception.StackTrace : ""), exception.StackTrace ?? "");
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, AltGr = 313,
    }

    public static class Input
    {
        static HashSet<KeyCode> s_next = new HashSet<KeyCode>(), s_held = new HashSet<KeyCode>(), s_prev = new HashSet<KeyCode>();
        static readonly Queue<Action> s_pointer = new Queue<Action>();

        /// <summary>The keys held from the next frame on (none: all released).</summary>
        public static void SetKeys(params KeyCode[] keys) => s_next = new HashSet<KeyCode>(keys);
        internal static void QueuePointer(Action act) => s_pointer.Enqueue(act);

        internal static void BeginFrame()
        {
            s_prev = s_held;
            s_held = new HashSet<KeyCode>(s_next);
        }

        internal static void DeliverPointer()
        {
            while (s_pointer.Count > 0) Engine.Guard(s_pointer.Dequeue());
        }

        public static bool GetKey(KeyCode key) => s_held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_held.Contains(key) && !s_prev.Contains(key);

        /// <summary>Horizontal: right arrow or D +1, left arrow or A -1; Vertical: up arrow or W +1, down arrow or S -1.</summary>
        public static float GetAxis(string axisName)
        {
            // Any axis name other than Horizontal reads the vertical keys, but Unity throws for an
            // axis that is not set up. The value also jumps straight to -1, 0 or 1, without the
            // smoothing Unity applies to keyboard axes.
            KeyCode plus1 = axisName == "Horizontal" ? KeyCode.RightArrow : KeyCode.UpArrow;
            KeyCode plus2 = axisName == "Horizontal" ? KeyCode.D : KeyCode.W;
            KeyCode minus1 = axisName == "Horizontal" ? KeyCode.LeftArrow : KeyCode.DownArrow;
            KeyCode minus2 = axisName == "Horizontal" ? KeyCode.A : KeyCode.S;
            float v = 0;
            if (GetKey(plus1) || GetKey(plus2)) v += 1;
            if (GetKey(minus1) || GetKey(minus2)) v -= 1;
            return v;
        }
    }

    public class AsyncOperation
    {
        /// <summary>
        /// The operation is always done at once, but in Unity the unloading can still be running on
        /// later frames.
        /// </summary>
        public bool isDone => true;
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> s_cache = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        /// <summary>src/Resources/&lt;path&gt; with any extension; null when there is no such file, as in Unity.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance == typeof(GameObject)) return Engine.LoadPrefab(path);
            if (s_cache.TryGetValue((path, systemTypeInstance), out Object hit)) return hit;
            string file = FindFile(path);
            if (file == null) return null;
            string name = Path.GetFileName(path);
            Object asset;
            // For types other than those named below, the file is not read and an empty instance
            // is made, but Unity gives null when the asset at the path is not of the requested
            // type.
            if (systemTypeInstance == typeof(TextAsset)) asset = new TextAsset(File.ReadAllText(file));
            else if (systemTypeInstance == typeof(Texture2D)) asset = Texture2D.FromFile(file);
            else if (systemTypeInstance == typeof(Sprite)) asset = Sprite.FromTexture(Texture2D.FromFile(file));
            else if (systemTypeInstance == typeof(Tile)) asset = new Tile { sprite = Sprite.FromTexture(Texture2D.FromFile(file)) };
            else if (systemTypeInstance == typeof(AudioClip)) asset = AudioClip.FromFile(file);
            else asset = (Object)Activator.CreateInstance(systemTypeInstance, true);
            asset.name = name;
            s_cache[(path, systemTypeInstance)] = asset;
            return asset;
        }

        static string FindFile(string path)
        {
            string full = Path.Combine(Engine.ResourcesRoot, path);
            string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            // A name that includes its extension also matches here, and among several matching
            // files the alphabetically first wins, but Unity expects the path without an
            // extension.
            return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name || Path.GetFileName(f) == name).OrderBy(f => f).FirstOrDefault();
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
        public static Object GetBuiltinResource(Type type, string path)
        {
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = Path.GetFileNameWithoutExtension(path);
            return asset;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
        public override string ToString() => text;
    }

    public class Font : Object { }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture2D : Object
    {
        public FilterMode filterMode = FilterMode.Bilinear;
        public int width { get; }
        public int height { get; }
        readonly Color[] _pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        /// <summary>The size from a PNG header; any other placeholder file is 100x100.</summary>
        internal static Texture2D FromFile(string file)
        {
            byte[] b = File.ReadAllBytes(file);
            if (b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                return new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
            }
            return new Texture2D(100, 100);
        }

        public void SetPixel(int x, int y, Color color)
        {
            // Coordinates outside the texture are dropped here, but Unity clamps or repeats them
            // according to the texture's wrap mode.
            if (x >= 0 && y >= 0 && x < width && y < height) _pixels[y * width + x] = color;
        }
        public void SetPixels(Color[] colors) => Array.Copy(colors, _pixels, Math.Min(colors.Length, _pixels.Length));
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>
        /// The pivot argument is dropped here, but Unity keeps it in the sprite's pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture.name };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100);
        internal static Sprite FromTexture(Texture2D t) => Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>The length from a WAV header; any other placeholder lasts one second.</summary>
        internal static AudioClip FromFile(string file)
        {
            byte[] b = File.ReadAllBytes(file);
            if (b.Length >= 44 && b[0] == 'R' && b[8] == 'W')
            {
                int byteRate = BitConverter.ToInt32(b, 28);
                return new AudioClip { length = byteRate > 0 ? (b.Length - 44) / (float)byteRate : 0 };
            }
            return new AudioClip { length = 1 };
        }
    }

    /// <summary>Keeps clip, volume and playing state; no sound is made. A clip plays for its length in game time.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool playOnAwake = true;
        bool _playing;
        float _playStart, _oneShotEnd = -1;

        public bool isPlaying => (_playing && (loop || clip == null || Time.time - _playStart < clip.length)) || Time.time < _oneShotEnd;
        public void Play() { _playing = true; _playStart = Time.time; }
        public void Stop() => _playing = false;
        /// <summary>
        /// volumeScale is ignored here, but Unity scales the clip's volume by it.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            if (oneShot != null) _oneShotEnd = Math.Max(_oneShotEnd, Time.time + oneShot.length);
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    /// <summary>One model for all: world (0,0) is the screen centre and one world unit is one pixel (RectTransformUtility).</summary>
    public class Camera : Behaviour { }

    public class Shader : Object
    {
        /// <summary>
        /// A shader is made for any name here, but Unity gives null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader { get; }
        public Material(Shader shader) { this.shader = shader; }
    }

    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public SpriteMaskInteraction maskInteraction;
        public SpriteDrawMode drawMode;
        public Vector2 size;
    }

    public class SpriteMask : Renderer
    {
        public Sprite sprite;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[0];
        public float startWidth, endWidth;
        public Color startColor = Color.white, endColor = Color.white;
        public int numCapVertices, numCornerVertices;
        public bool loop;

        public int positionCount
        {
            get => _positions.Length;
            set => Array.Resize(ref _positions, value);
        }
        public void SetPositions(Vector3[] positions) => Array.Copy(positions, _positions, Math.Min(positions.Length, _positions.Length));
        public Vector3 GetPosition(int index) => _positions[index];
    }

    public static class ScreenCapture
    {
        /// <summary>Writes a blank PNG of the screen's size: nothing is drawn in the stand-in.</summary>
        public static void CaptureScreenshot(string filename)
        {
            // The file is written at once here, but Unity takes the screenshot at the end of the
            // frame.
            int w = Screen.width, h = Screen.height;
            var raw = new MemoryStream();
            using (var z = new DeflateStream(raw, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + w * 3];
                for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            Chunk(png, "IHDR", Be(w).Concat(Be(h)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
            byte[] deflated = raw.ToArray();
            uint a = 1, b = (uint)((long)(1 + w * 3) * h % 65521);
            var idat = new MemoryStream();
            idat.WriteByte(0x78); idat.WriteByte(0x9C);
            idat.Write(deflated, 0, deflated.Length);
            idat.Write(Be((int)(b << 16 | a)), 0, 4);
            Chunk(png, "IDAT", idat.ToArray());
            Chunk(png, "IEND", new byte[0]);
            File.WriteAllBytes(filename, png.ToArray());
        }

        static byte[] Be(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = System.Text.Encoding.ASCII.GetBytes(type);
            s.Write(Be(data.Length), 0, 4);
            s.Write(head, 0, 4);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte x in head.Concat(data))
            {
                crc ^= x;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            s.Write(Be((int)~crc), 0, 4);
        }
    }
}
