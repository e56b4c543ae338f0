// A plain stand-in for the Unity engine: assets, audio, animator, camera, colliders, input, application, screen and attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    #region attributes
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are dropped in this stub, unlike Unity, whose RangeAttribute keeps them in
        /// its public min and max fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
    }

    /// <summary>AddComponent adds the required component first when it is missing.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        /// <summary>
        /// The menu name is dropped in this stub, unlike Unity, which keeps it for the component
        /// menu.
        /// </summary>
        public AddComponentMenu(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    /// <summary>Static methods marked so run once, after the first scene has loaded.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
    }
    #endregion

    #region assets
    /// <summary>A blank placeholder texture; LoadImage reads a PNG's width and height.</summary>
    public class Texture : Object
    {
        internal int pixelsWide;
        internal int pixelsHigh;

        public int width { get { return pixelsWide; } }
        public int height { get { return pixelsHigh; } }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            pixelsWide = width;
            pixelsHigh = height;
        }

        /// <summary>
        /// This stub decodes no pixels and only accepts PNG data, taking the size from the IHDR
        /// chunk, so JPG data returns false, unlike Unity, which decodes both PNG and JPG into the
        /// texture.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (!ImageFiles.TryReadPngSize(data, out int w, out int h)) return false;
            pixelsWide = w;
            pixelsHigh = h;
            return true;
        }
    }

    /// <summary>A sprite with a name and no pixels.</summary>
    public sealed class Sprite : Object
    {
        internal Sprite() { }

        public Texture2D texture { get; private set; }

        /// <summary>
        /// The rect and pivot are ignored in this stub, unlike Unity, whose sprite takes its area
        /// and pivot from them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite() { texture = texture }; }
    }

    public class Material : Object
    {
        internal Material() { }

        public Texture mainTexture { get; set; }
    }

    /// <summary>A blank sound; its length comes from a WAV header (data bytes / byte rate), else 0.</summary>
    public sealed class AudioClip : Object
    {
        internal float seconds;

        internal AudioClip() { }

        public float length { get { return seconds; } }
    }

    /// <summary>
    /// Resources.Load finds Resources/&lt;path&gt;.&lt;any extension&gt; beside the program and returns a blank asset named
    /// after the path (the same object on each load); null when no such file exists.
    /// </summary>
    public static class Resources
    {
        internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static T Load<T>(string path) where T : Object
        {
            if (string.IsNullOrEmpty(path)) return null;
            string key = typeof(T).FullName + "|" + path;
            if (Host.assets.TryGetValue(key, out Object cached) && cached != null) return (T)cached;
            string file = FindFile(path);
            if (file == null) return null;
            T asset = MakeAsset(typeof(T), path, file) as T;
            if (asset != null) Host.assets[key] = asset;
            return asset;
        }

        private static string FindFile(string _path)
        {
            string relative = _path.Replace('\\', '/').Trim('/');
            string directory = Path.Combine(Root, Path.GetDirectoryName(relative) ?? string.Empty);
            string stem = Path.GetFileName(relative);
            if (!Directory.Exists(directory)) return null;
            string bare = null;
            foreach (string file in Directory.EnumerateFiles(directory))
            {
                string fileName = Path.GetFileName(file);
                if (fileName.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                if (Path.GetFileNameWithoutExtension(fileName) == stem && fileName != stem) return file;
                if (fileName == stem) bare = file;
            }
            return bare;
        }

        /// <summary>A blank asset of the type named after the path; clips read a WAV's length.</summary>
        private static Object MakeAsset(Type _type, string _path, string _file)
        {
            if (_type == typeof(Sprite)) return new Sprite { objectName = _path };
            // A clip's length here comes only from a WAV header and is 0 for other formats, unlike
            // Unity, which imports and decodes the usual audio formats.
            if (_type == typeof(AudioClip)) return new AudioClip { objectName = _path, seconds = AudioFiles.WavLength(_file) };
            Object blank = (Object)Activator.CreateInstance(_type, true);
            blank.objectName = _path;
            return blank;
        }

        /// <summary>Every object of the loaded scenes of that type, inactive ones included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<Object> found = Host.FindObjectsOfType(typeof(T), true);
            T[] result = new T[found.Count];
            for (int i = 0; i < result.Length; ++i) result[i] = (T)found[i];
            return result;
        }
    }

    internal static class AudioFiles
    {
        /// <summary>Seconds of a WAV file (data chunk bytes / byte rate); 0 when it is not a WAV.</summary>
        internal static float WavLength(string _file)
        {
            try
            {
                using (BinaryReader reader = new BinaryReader(File.OpenRead(_file)))
                {
                    if (reader.BaseStream.Length < 12) return 0f;
                    if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF") return 0f;
                    reader.ReadUInt32();
                    if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "WAVE") return 0f;
                    uint byteRate = 0;
                    while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
                    {
                        string id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                        uint size = reader.ReadUInt32();
                        long next = reader.BaseStream.Position + size + (size & 1);
                        if (id == "fmt " && size >= 12)
                        {
                            reader.ReadUInt16();
                            reader.ReadUInt16();
                            reader.ReadUInt32();
                            byteRate = reader.ReadUInt32();
                        }
                        else if (id == "data")
                        {
                            return byteRate > 0 ? (float)size / byteRate : 0f;
                        }
                        reader.BaseStream.Position = next;
                    }
                }
            }
            catch (IOException)
            {
            }
            return 0f;
        }
    }

    internal static class ImageFiles
    {
        private static readonly byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private static uint[] crcTable;

        internal static bool TryReadPngSize(byte[] _data, out int _width, out int _height)
        {
            _width = _height = 0;
            if (_data == null || _data.Length < 24) return false;
            for (int i = 0; i < 8; ++i)
            {
                if (_data[i] != signature[i]) return false;
            }
            if (_data[12] != 'I' || _data[13] != 'H' || _data[14] != 'D' || _data[15] != 'R') return false;
            _width = (_data[16] << 24) | (_data[17] << 16) | (_data[18] << 8) | _data[19];
            _height = (_data[20] << 24) | (_data[21] << 16) | (_data[22] << 8) | _data[23];
            return true;
        }

        /// <summary>Writes a valid black PNG of the given size.</summary>
        internal static void WriteBlankPng(string _path, int _width, int _height)
        {
            string directory = Path.GetDirectoryName(Path.GetFullPath(_path));
            if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
            using (FileStream file = File.Create(_path))
            {
                file.Write(signature, 0, signature.Length);
                byte[] header = new byte[13];
                WriteBigEndian(header, 0, (uint)_width);
                WriteBigEndian(header, 4, (uint)_height);
                header[8] = 8;
                header[9] = 2;
                WriteChunk(file, "IHDR", header);
                using (MemoryStream compressed = new MemoryStream())
                {
                    using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
                    {
                        byte[] row = new byte[_width * 3 + 1];
                        for (int y = 0; y < _height; ++y) zlib.Write(row, 0, row.Length);
                    }
                    WriteChunk(file, "IDAT", compressed.ToArray());
                }
                WriteChunk(file, "IEND", new byte[0]);
            }
        }

        private static void WriteChunk(Stream _stream, string _type, byte[] _data)
        {
            byte[] length = new byte[4];
            WriteBigEndian(length, 0, (uint)_data.Length);
            _stream.Write(length, 0, 4);
            byte[] typeBytes = Encoding.ASCII.GetBytes(_type);
            _stream.Write(typeBytes, 0, 4);
            _stream.Write(_data, 0, _data.Length);
            uint crc = Crc(Crc(0xFFFFFFFFu, typeBytes), _data) ^ 0xFFFFFFFFu;
            byte[] crcBytes = new byte[4];
            WriteBigEndian(crcBytes, 0, crc);
            _stream.Write(crcBytes, 0, 4);
        }

        private static uint Crc(uint _crc, byte[] _data)
        {
            if (crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; ++n)
                {
                    uint c = n;
                    for (int k = 0; k < 8; ++k) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                crcTable = table;
            }
            foreach (byte b in _data) _crc = crcTable[(_crc ^ b) & 0xFF] ^ (_crc >> 8);
            return _crc;
        }

        private static void WriteBigEndian(byte[] _buffer, int _offset, uint _value)
        {
            _buffer[_offset] = (byte)(_value >> 24);
            _buffer[_offset + 1] = (byte)(_value >> 16);
            _buffer[_offset + 2] = (byte)(_value >> 8);
            _buffer[_offset + 3] = (byte)_value;
        }
    }
    #endregion

    #region audio and animation
    /// <summary>Plays nothing; isPlaying holds for the clip's length (or until Stop; Pause suspends it).</summary>
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private float level = 1f;
        private bool playing;
        private bool paused;
        private float elapsed;
        private float oneShotLeft;
        private bool oneShot;

        [field: SerializeField] public AudioClip clip { get; set; }
        public float volume { get { return level; } set { level = Mathf.Clamp01(value); } }
        [field: SerializeField] public bool loop { get; set; }
        public bool isPlaying { get { return !paused && (playing || oneShot); } }

        public void Play()
        {
            if (clip == null) return;
            playing = true;
            paused = false;
            elapsed = 0f;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null) return;
            oneShot = true;
            oneShotLeft = Math.Max(oneShotLeft, clip.length);
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            oneShot = false;
            oneShotLeft = 0f;
            elapsed = 0f;
        }

        public void Pause() { paused = true; }
        public void UnPause() { paused = false; }

        internal override void OnHostTick(float _deltaTime)
        {
            if (paused) return;
            float step = _deltaTime;
            if (playing)
            {
                elapsed += step;
                float length = clip == null ? 0f : clip.length;
                if (elapsed >= length)
                {
                    if (loop && length > 0f) elapsed %= length;
                    else if (!loop) playing = false;
                }
            }
            if (oneShot)
            {
                oneShotLeft -= step;
                if (oneShotLeft <= 0f)
                {
                    oneShot = false;
                    oneShotLeft = 0f;
                }
            }
        }
    }

    /// <summary>The state of an animator layer; each state lasts 1 s.</summary>
    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(float _normalizedTime) { normalizedTime = _normalizedTime; }

        public float normalizedTime { get; }
    }

    /// <summary>Plays no animation: normalizedTime grows by deltaTime over a 1 s state and restarts on Play and on activation.</summary>
    public sealed class Animator : Behaviour
    {
        private double progress;

        /// <summary>Restarts: normalizedTime back to 0 (the state's name is not kept).</summary>
        public void Play(string stateName) { progress = 0; }

        /// <summary>
        /// The layer index is ignored in this stub, unlike Unity, where each layer has its own
        /// current state.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo((float)progress); }

        internal override void OnHostEnabled() { progress = 0; }
        internal override void OnHostTick(float _deltaTime) { progress += _deltaTime; }
    }
    #endregion

    #region camera and physics
    /// <summary>A camera that renders nothing; Camera.main is the active camera tagged "MainCamera".</summary>
    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// The view angle is fixed in this stub, unlike Unity, whose Camera.fieldOfView can be set.
        /// </summary>
        private const float FieldOfView = 60f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Host.objects)
                {
                    if (!Host.CanRun(go) || !go.activeInHierarchy || go.tag != "MainCamera") continue;
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.isEnabled) return camera;
                }
                return null;
            }
        }

        /// <summary>A pinhole projection (60 degrees high) onto the screen: pixels, origin bottom-left, z = depth.</summary>
        internal Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float half = Screen.height * 0.5f;
            float focal = half / (float)Math.Tan(FieldOfView * 0.5f * Mathf.Deg2Rad);
            float depth = Math.Abs(local.z) < 1E-05f ? 1E-05f : local.z;
            return new Vector3(Screen.width * 0.5f + local.x / depth * focal, half + local.y / depth * focal, local.z);
        }
    }

    /// <summary>An axis-aligned box (size around the object's position) for trigger checks.</summary>
    public class Collider : Behaviour
    {
        /// <summary>
        /// This stub gives every Collider a size, unlike Unity, where the base Collider has no size
        /// and BoxCollider holds it.
        /// </summary>
        [field: SerializeField] public Vector3 size { get; set; } = Vector3.one;
    }

    public class BoxCollider : Collider
    {
    }
    #endregion

    #region input
    /// <summary>The keys the typed input can name.</summary>
    public enum KeyCode
    {
        /// <summary>
        /// The members are numbered from 0 in declaration order, so their values differ from
        /// Unity's KeyCode, where Return, Escape and Space are 13, 27 and 32.
        /// </summary>
        None,
        Return,
        Escape,
        Space,
        KeypadEnter,
        UpArrow,
        DownArrow,
        RightArrow,
        LeftArrow,
        RightControl,
        LeftControl
    }

    /// <summary>Input from the typed commands: a key (or Submit / Cancel) is down for one frame or held; a click is mouse button 0.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        private static readonly HashSet<string> buttonsDown = new HashSet<string>();
        private static bool clicked;

        public static bool anyKeyDown { get { return keysDown.Count > 0 || buttonsDown.Count > 0 || clicked; } }
        public static bool GetKey(KeyCode key) { return keysDown.Contains(key) || keysHeld.Contains(key); }
        public static bool GetButtonDown(string buttonName) { return buttonsDown.Contains(buttonName); }
        public static bool GetMouseButtonUp(int button) { return button == 0 && clicked; }

        /// <summary>"Submit", "Cancel" or a KeyCode name; Return, KeypadEnter and Space also press Submit, Escape Cancel.</summary>
        internal static bool TryParse(string _name, out KeyCode _key, out string _button)
        {
            _key = KeyCode.None;
            _button = null;
            if (string.IsNullOrEmpty(_name)) return false;
            if (string.Equals(_name, "Submit", StringComparison.OrdinalIgnoreCase))
            {
                _button = "Submit";
                _key = KeyCode.Return;
                return true;
            }
            if (string.Equals(_name, "Cancel", StringComparison.OrdinalIgnoreCase))
            {
                _button = "Cancel";
                _key = KeyCode.Escape;
                return true;
            }
            if (!Enum.TryParse(_name, true, out _key) || !Enum.IsDefined(typeof(KeyCode), _key) || _key == KeyCode.None) return false;
            if (_key == KeyCode.Return || _key == KeyCode.KeypadEnter || _key == KeyCode.Space) _button = "Submit";
            else if (_key == KeyCode.Escape) _button = "Cancel";
            return true;
        }

        internal static void Press(KeyCode _key, string _button, bool _hold)
        {
            keysDown.Add(_key);
            if (_button != null) buttonsDown.Add(_button);
            if (_hold) keysHeld.Add(_key);
        }

        internal static void ClearDown()
        {
            keysDown.Clear();
            buttonsDown.Clear();
        }

        internal static void Release() { keysHeld.Clear(); }

        internal static void Click() { clicked = true; }

        internal static void EndFrame()
        {
            ClearDown();
            clicked = false;
        }

        internal static void Reset()
        {
            EndFrame();
            Release();
        }
    }
    #endregion

    #region application and screen
    public static class Application
    {
        public static bool isPlaying { get { return true; } }

        /// <summary>Host.persistentDataPath, created on demand.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Host.persistentDataPath;
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        /// <summary>Ends the host's typed-input loop.</summary>
        public static void Quit() { Host.quit = true; }
    }

    /// <summary>The screen: 640x480 until SetResolution changes it.</summary>
    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }

        /// <summary>
        /// The fullscreen flag is ignored in this stub, unlike Unity, which applies it.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }

        internal static void Reset() { SetResolution(640, 480, false); }
    }

    public static class ScreenCapture
    {
        /// <summary>Writes a blank (black) PNG of the screen's size to the file at once.</summary>
        public static void CaptureScreenshot(string filename) { ImageFiles.WriteBlankPng(filename, Screen.width, Screen.height); }
    }
    #endregion
}

namespace UnityEngine.Networking
{
    /// <summary>A request that is done once it is sent (nothing is read).</summary>
    public class UnityWebRequest : IDisposable
    {
        public bool isDone { get; private set; }

        /// <summary>
        /// The uri is ignored in this stub, unlike Unity, which sends the request to it.
        /// </summary>
        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(); }

        /// <summary>
        /// Nothing is sent and nothing is returned in this stub, unlike Unity, where SendWebRequest
        /// returns an async operation and the request finishes later.
        /// </summary>
        public void SendWebRequest() { isDone = true; }

        public void Dispose() { }
    }
}
