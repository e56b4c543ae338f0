// A plain stand-in for the Unity engine: the host that composes scenes, runs frames, calls the lifecycle and reads typed input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>The host of the game: scenes composed by C# methods in build order, the frame loop and the typed-input commands.</summary>
    public static class Host
    {
        #region state
        internal const int PrefabScene = 0;
        internal const int DontDestroyScene = 1;

        private sealed class SceneEntry
        {
            public string name;
            public Action compose;
        }

        private sealed class LoadedScene
        {
            public string name;
            public int buildIndex;
        }

        private static readonly List<SceneEntry> s_BuildScenes = new List<SceneEntry>();
        private static readonly Dictionary<int, LoadedScene> s_Loaded = new Dictionary<int, LoadedScene>();
        private static int s_NextSceneHandle;
        internal static int s_ActiveScene;
        private static int s_PendingLoad = -1;
        internal static bool s_Composing;
        private static bool s_FirstSceneLoaded;
        internal static bool s_Quit;
        private static string s_PersistentDataPath;

        /// <summary>Every object of a loaded scene (DontDestroyOnLoad included), in creation order.</summary>
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<Graphic> s_Dirty = new List<Graphic>();
        private static Dictionary<long, Collider[]> s_Touching = new Dictionary<long, Collider[]>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        internal static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        static Host()
        {
            ResetState();
        }
        #endregion

        #region public API
        /// <summary>The folder Application.persistentDataPath gives (tests set it; default LocalApplicationData/&lt;entry assembly&gt;).</summary>
        public static string persistentDataPath
        {
            get
            {
                if (!string.IsNullOrEmpty(s_PersistentDataPath)) return s_PersistentDataPath;
                string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);
                if (string.IsNullOrEmpty(root)) root = Path.GetTempPath();
                return Path.Combine(root, Assembly.GetEntryAssembly()?.GetName().Name ?? string.Empty);
            }
            set { s_PersistentDataPath = value; }
        }

        /// <summary>Registers a scene in build order (index 0 first) with the method that composes it.</summary>
        public static void AddScene(string _name, Action _compose)
        {
            s_BuildScenes.Add(new SceneEntry { name = _name, compose = _compose });
        }

        /// <summary>Loads scene 0, then runs one typed command a line until the end of input or Application.Quit.</summary>
        public static void Run(TextReader _input)
        {
            Boot();
            string line;
            while (!s_Quit && (line = _input.ReadLine()) != null)
            {
                Execute(line);
            }
        }

        /// <summary>Loads scene 0 and runs one frame.</summary>
        public static void Boot()
        {
            if (s_BuildScenes.Count == 0) throw new InvalidOperationException("Host.Boot: no scene has been added with Host.AddScene.");
            LoadNow(0);
            RunFrame(null);
        }

        /// <summary>Runs one typed command line (wait, click, set, drag, key, hold, show; '#' starts a comment).</summary>
        public static void Execute(string _line)
        {
            if (_line == null) return;
            int hash = _line.IndexOf('#');
            string text = (hash >= 0 ? _line.Substring(0, hash) : _line).Trim();
            if (text.Length == 0) return;
            string[] words = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            switch (words[0].ToLowerInvariant())
            {
                case "wait": CommandWait(words); break;
                case "click": CommandClick(JoinName(words, 1, words.Length - 1)); break;
                case "set": CommandSet(words); break;
                case "drag": CommandDrag(words); break;
                case "key": CommandKey(JoinName(words, 1, words.Length - 1)); break;
                case "hold": CommandHold(words); break;
                case "show":
                    RunFrame(null);
                    Show();
                    break;
                default:
                    Console.Out.WriteLine("unknown command: " + words[0]);
                    RunFrame(null);
                    break;
            }
        }

        /// <summary>Destroys every object (OnDestroy runs), forgets scenes and state, and sets time back to 0.</summary>
        public static void Reset()
        {
            foreach (GameObject root in Roots())
            {
                DestroyTree(root);
            }
            ResetState();
        }

        /// <summary>A new game object in no scene: a prefab that never runs; children parented under it are prefab too.</summary>
        public static GameObject Prefab(string _name)
        {
            return new GameObject(_name, false, PrefabScene);
        }

        /// <summary>Sets a field (private [SerializeField] ones too) by name, as the engine's deserialiser does.</summary>
        public static T Set<T>(T _target, string _field, object _value)
        {
            if (_target == null) throw new ArgumentNullException(nameof(_target));
            object boxed = _target;
            Type type = boxed.GetType();
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(_field, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null)
                {
                    f.SetValue(boxed, ConvertValue(_value, f.FieldType, _field));
                    return (T)boxed;
                }
            }
            throw new ArgumentException(type.Name + " has no field named " + _field);
        }
        #endregion

        #region typed input
        private static string JoinName(string[] _words, int _start, int _count)
        {
            if (_count <= 0) return string.Empty;
            string name = string.Join(" ", _words, _start, _count);
            if (name.Length >= 2 && name[0] == '"' && name[name.Length - 1] == '"') name = name.Substring(1, name.Length - 2);
            return name;
        }

        private static bool ParseFloat(string _text, out float _value)
        {
            return float.TryParse(_text, NumberStyles.Float, CultureInfo.InvariantCulture, out _value);
        }

        private static int FramesFor(float _seconds)
        {
            return Math.Max(1, (int)Math.Ceiling(_seconds / Time.Step - 1e-4));
        }

        private static void CommandWait(string[] _words)
        {
            if (_words.Length < 2 || !ParseFloat(_words[1], out float seconds))
            {
                Console.Out.WriteLine("wait: give the seconds to wait");
                RunFrame(null);
                return;
            }
            int frames = FramesFor(seconds);
            for (int i = 0; i < frames && !s_Quit; ++i) RunFrame(null);
        }

        private static GameObject FindForCommand(string _command, string _name)
        {
            GameObject go = string.IsNullOrEmpty(_name) ? null : GameObject.Find(_name);
            if (go is null) Console.Out.WriteLine(_command + ": nothing active is named " + _name);
            return go;
        }

        private static void CommandClick(string _name)
        {
            GameObject go = FindForCommand("click", _name);
            if (go is null)
            {
                RunFrame(null);
                return;
            }
            Vector3 position = go.m_Transform.position;
            Input.Click();
            RunFrame(() => Click(go, _name, position));
        }

        /// <summary>Sends a click to the object or its nearest ancestor that takes clicks (a Button or a Toggle).</summary>
        private static void Click(GameObject _go, string _name, Vector3 _position)
        {
            if (!Alive(_go) || !_go.activeInHierarchy)
            {
                Console.Out.WriteLine("click: " + _name + " is no longer active");
                return;
            }
            PointerEventData data = new PointerEventData() { position = _position };
            GameObject target = HandlerObject<IPointerClickHandler>(_go);
            if (target is null)
            {
                Console.Out.WriteLine("click: " + _name + " has nothing to click");
                return;
            }
            Selectable selectable = target.GetComponent<Selectable>();
            if (selectable != null && !selectable.IsInteractable()) Console.Out.WriteLine("click: " + _name + " is not interactable");
            SendHandlers<IPointerClickHandler>(target, h => h.OnPointerClick(data));
        }

        /// <summary>The object itself or its nearest ancestor that has an active handler of type T.</summary>
        private static GameObject HandlerObject<T>(GameObject _go) where T : class
        {
            for (Transform t = _go.m_Transform; t is not null; t = t.m_Parent)
            {
                foreach (Component c in t.m_GameObject.m_Components)
                {
                    if (c is T && !c.m_Destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled)) return t.m_GameObject;
                }
            }
            return null;
        }

        private static void SendHandlers<T>(GameObject _go, Action<T> _call) where T : class
        {
            if (_go is null) return;
            foreach (Component c in _go.m_Components.ToArray())
            {
                if (c is T handler && !c.m_Destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled)) Guard(() => _call(handler));
            }
        }

        private static void CommandSet(string[] _words)
        {
            if (_words.Length < 3 || !ParseFloat(_words[_words.Length - 1], out float value))
            {
                Console.Out.WriteLine("set: give a slider name and a value");
                RunFrame(null);
                return;
            }
            string name = JoinName(_words, 1, _words.Length - 2);
            GameObject go = FindForCommand("set", name);
            Slider slider = go is null ? null : go.GetComponent<Slider>();
            if (go is not null && slider == null) Console.Out.WriteLine("set: " + name + " has no Slider");
            if (slider == null)
            {
                RunFrame(null);
                return;
            }
            RunFrame(() =>
            {
                if (!slider.IsActive() || !slider.IsInteractable()) Console.Out.WriteLine("set: " + name + " is not interactable");
                else slider.value = value;
            });
        }

        private static void CommandDrag(string[] _words)
        {
            if (_words.Length < 4 || !ParseFloat(_words[_words.Length - 2], out float x) || !ParseFloat(_words[_words.Length - 1], out float y))
            {
                Console.Out.WriteLine("drag: give a name and the screen point X Y");
                RunFrame(null);
                return;
            }
            string name = JoinName(_words, 1, _words.Length - 3);
            GameObject go = FindForCommand("drag", name);
            if (go is null)
            {
                RunFrame(null);
                return;
            }
            Vector2 start = go.m_Transform.position;
            Vector2 end = new Vector2(x, y);
            Input.Click();
            RunFrame(() =>
            {
                GameObject target = HandlerObject<IDragHandler>(go) ?? HandlerObject<IBeginDragHandler>(go) ?? HandlerObject<IEndDragHandler>(go);
                if (target is null)
                {
                    Console.Out.WriteLine("drag: " + name + " has nothing to drag");
                    return;
                }
                PointerEventData data = new PointerEventData() { position = start };
                SendHandlers<IBeginDragHandler>(target, h => h.OnBeginDrag(data));
                data.position = end;
                SendHandlers<IDragHandler>(target, h => h.OnDrag(data));
                SendHandlers<IEndDragHandler>(target, h => h.OnEndDrag(data));
            });
        }

        private static void CommandKey(string _name)
        {
            if (!Input.TryParse(_name, out KeyCode key, out string button))
            {
                Console.Out.WriteLine("key: unknown key " + _name);
                RunFrame(null);
                return;
            }
            Input.Press(key, button, false);
            RunFrame(null);
        }

        private static void CommandHold(string[] _words)
        {
            if (_words.Length < 3 || !ParseFloat(_words[2], out float seconds))
            {
                Console.Out.WriteLine("hold: give a key and the seconds");
                RunFrame(null);
                return;
            }
            if (!Input.TryParse(_words[1], out KeyCode key, out string button))
            {
                Console.Out.WriteLine("hold: unknown key " + _words[1]);
                RunFrame(null);
                return;
            }
            int frames = FramesFor(seconds);
            for (int i = 0; i < frames && !s_Quit; ++i)
            {
                Input.Press(key, button, true);
                if (i > 0) Input.ClearDown();
                RunFrame(null);
            }
            Input.Release();
        }

        /// <summary>Prints each active Text, Button, Toggle, Slider and Image with its hierarchy path, one a line.</summary>
        private static void Show()
        {
            foreach (GameObject root in Roots())
            {
                ShowTree(root, root.m_Name);
            }
        }

        private static void ShowTree(GameObject _go, string _path)
        {
            if (!_go.m_ActiveSelf) return;
            foreach (Component c in _go.m_Components)
            {
                if (c.m_Destroyed || (c is Behaviour b && !b.m_Enabled)) continue;
                switch (c)
                {
                    case Text text:
                        Console.Out.WriteLine("Text " + _path + ": " + (text.text ?? string.Empty).Replace("\r\n", "\\n").Replace("\n", "\\n"));
                        break;
                    case Button button:
                        Console.Out.WriteLine("Button " + _path + ": " + (button.IsInteractable() ? "interactable" : "not interactable"));
                        break;
                    case Toggle toggle:
                        Console.Out.WriteLine("Toggle " + _path + ": " + (toggle.isOn ? "on" : "off") + ", " + (toggle.IsInteractable() ? "interactable" : "not interactable"));
                        break;
                    case Slider slider:
                        Console.Out.WriteLine("Slider " + _path + ": " + slider.value.ToString("0.###", CultureInfo.InvariantCulture));
                        break;
                    case Image image:
                        Sprite sprite = image.sprite;
                        string spriteName = sprite == null ? "none" : (string.IsNullOrEmpty(sprite.name) ? "(unnamed sprite)" : sprite.name);
                        Console.Out.WriteLine("Image " + _path + ": " + spriteName);
                        break;
                }
            }
            foreach (Transform child in _go.m_Transform.m_Children.ToArray())
            {
                ShowTree(child.m_GameObject, _path + "/" + child.m_GameObject.m_Name);
            }
        }
        #endregion

        #region frame loop
        /// <summary>Runs one frame; _ui runs after FixedUpdate and the triggers, before Update (as the event system does).</summary>
        internal static void RunFrame(Action _ui)
        {
            Time.s_FrameCount++;

            RunStarts();
            Broadcast("FixedUpdate");
            StepPhysics();
            if (_ui != null) Guard(_ui);
            Broadcast("Update");
            TickComponents();
            StepCoroutines();

            ProcessDestroys();
            RebuildGraphics();
            if (s_PendingLoad >= 0) LoadNow(s_PendingLoad);
            Compact();
            Input.EndFrame();
        }

        private static void RunStarts()
        {
            int count = s_Objects.Count;
            for (int i = 0; i < count; ++i)
            {
                GameObject go = s_Objects[i];
                if (!CanRun(go)) continue;
                for (int j = 0; j < go.m_Components.Count; ++j)
                {
                    if (go.m_Components[j] is MonoBehaviour mb && mb.m_EnableCalled && !mb.m_Started && !mb.m_Destroyed)
                    {
                        mb.m_Started = true;
                        CallMessage(mb, "Start");
                    }
                }
            }
        }

        private static void Broadcast(string _message)
        {
            int count = s_Objects.Count;
            for (int i = 0; i < count; ++i)
            {
                GameObject go = s_Objects[i];
                if (!CanRun(go)) continue;
                for (int j = 0; j < go.m_Components.Count; ++j)
                {
                    if (go.m_Components[j] is MonoBehaviour mb && mb.m_Started && mb.m_EnableCalled && !mb.m_Destroyed)
                    {
                        CallMessage(mb, _message);
                    }
                }
            }
        }

        private static void TickComponents()
        {
            int count = s_Objects.Count;
            for (int i = 0; i < count; ++i)
            {
                GameObject go = s_Objects[i];
                if (!CanRun(go) || !go.activeInHierarchy) continue;
                for (int j = 0; j < go.m_Components.Count; ++j)
                {
                    if (go.m_Components[j] is Behaviour b && b.m_Enabled && !b.m_Destroyed) b.OnHostTick(Time.deltaTime);
                }
            }
        }

        private static void StepCoroutines()
        {
            Coroutine[] running = s_Coroutines.ToArray();
            foreach (Coroutine co in running)
            {
                if (co.m_Done) continue;
                MonoBehaviour owner = co.m_Owner;
                if (owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy)
                {
                    co.m_Done = true;
                    continue;
                }
                if (co.m_LastFrame == Time.s_FrameCount) continue;
                Step(co);
            }
        }

        /// <summary>Runs a coroutine up to its next yield: null or a number waits a frame, a nested IEnumerator runs inside it.</summary>
        private static void Step(Coroutine _co)
        {
            _co.m_LastFrame = Time.s_FrameCount;
            while (_co.m_Stack.Count > 0)
            {
                if (_co.m_Done) return;
                IEnumerator top = _co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    _co.m_Done = true;
                    return;
                }
                if (_co.m_Done) return;
                if (!moved)
                {
                    _co.m_Stack.Pop();
                    continue;
                }
                if (!(top.Current is IEnumerator nested)) return;
                _co.m_Stack.Push(nested);
            }
            _co.m_Done = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour _owner, IEnumerator _routine)
        {
            if (_routine == null)
            {
                Debug.LogError("StartCoroutine: the routine is null");
                return null;
            }
            if (_owner.m_Destroyed || !CanRun(_owner.m_GameObject) || !_owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + _owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(_owner, _routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopAllCoroutines(MonoBehaviour _owner)
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if (ReferenceEquals(co.m_Owner, _owner)) co.m_Done = true;
            }
        }

        private static void StopCoroutinesOf(GameObject _go)
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if (ReferenceEquals(co.m_Owner.m_GameObject, _go)) co.m_Done = true;
            }
        }

        /// <summary>Once a frame: OnTriggerEnter on both objects when their box colliders begin to overlap (once per pair of objects).</summary>
        private static void StepPhysics()
        {
            List<Collider> colliders = new List<Collider>();
            int count = s_Objects.Count;
            for (int i = 0; i < count; ++i)
            {
                GameObject go = s_Objects[i];
                if (!CanRun(go) || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components)
                {
                    if (c is Collider col && col.m_Enabled && !col.m_Destroyed) colliders.Add(col);
                }
            }
            if (colliders.Count == 0 && s_Touching.Count == 0) return;

            Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
            for (int i = 0; i < colliders.Count; ++i)
            {
                for (int j = i + 1; j < colliders.Count; ++j)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (ReferenceEquals(a.m_GameObject, b.m_GameObject) || !Overlap(a, b)) continue;
                    int ia = a.m_GameObject.InstanceId, ib = b.m_GameObject.InstanceId;
                    long key = ia < ib ? ((long)ia << 32) | (uint)ib : ((long)ib << 32) | (uint)ia;
                    if (!now.ContainsKey(key)) now[key] = ia < ib ? new[] { a, b } : new[] { b, a };
                }
            }
            Dictionary<long, Collider[]> before = s_Touching;
            s_Touching = now;
            foreach (KeyValuePair<long, Collider[]> pair in now)
            {
                if (before.ContainsKey(pair.Key)) continue;
                SendTrigger(pair.Value[0], pair.Value[1]);
                SendTrigger(pair.Value[1], pair.Value[0]);
            }
        }

        private static bool Overlap(Collider _a, Collider _b)
        {
            Vector3 ca = _a.m_GameObject.m_Transform.position, cb = _b.m_GameObject.m_Transform.position;
            Vector3 ha = _a.size * 0.5f, hb = _b.size * 0.5f;
            return Math.Abs(ca.x - cb.x) <= Math.Abs(ha.x) + Math.Abs(hb.x)
                && Math.Abs(ca.y - cb.y) <= Math.Abs(ha.y) + Math.Abs(hb.y)
                && Math.Abs(ca.z - cb.z) <= Math.Abs(ha.z) + Math.Abs(hb.z);
        }

        /// <summary>OnTriggerEnter(Collider other) on every awake script of the object (disabled ones too, as the engine does).</summary>
        private static void SendTrigger(Collider _self, Collider _other)
        {
            GameObject go = _self.m_GameObject;
            if (!Alive(go)) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || !mb.m_Awoken || mb.m_Destroyed) continue;
                MethodInfo method = FindMethod(mb.GetType(), "OnTriggerEnter", 1);
                if (method != null && method.GetParameters()[0].ParameterType.IsAssignableFrom(typeof(Collider))) Invoke(mb, method, new object[] { _other });
            }
        }

        private static void ProcessDestroys()
        {
            if (s_PendingDestroy.Count == 0) return;
            Object[] due = s_PendingDestroy.ToArray();
            s_PendingDestroy.Clear();
            foreach (Object o in due) DestroyNow(o);
        }

        private static void RebuildGraphics()
        {
            if (s_Dirty.Count == 0) return;
            Graphic[] dirty = s_Dirty.ToArray();
            s_Dirty.Clear();
            foreach (Graphic g in dirty)
            {
                g.m_Dirty = false;
                if (g.m_Destroyed || !CanRun(g.m_GameObject) || !g.isActiveAndEnabled) continue;
                Guard(g.HostRebuild);
            }
        }

        internal static void MarkDirty(Graphic _graphic)
        {
            if (_graphic.m_Dirty) return;
            _graphic.m_Dirty = true;
            s_Dirty.Add(_graphic);
        }

        private static void Compact()
        {
            s_Objects.RemoveAll(go =>
            {
                bool drop = go.m_Destroyed || go.m_Scene == PrefabScene;
                if (drop) go.m_Listed = false;
                return drop;
            });
            s_Coroutines.RemoveAll(co => co.m_Done);
        }
        #endregion

        #region scenes
        internal static void RequestLoad(int _buildIndex)
        {
            if (_buildIndex < 0 || _buildIndex >= s_BuildScenes.Count)
            {
                Debug.LogError("Scene with build index " + _buildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            s_PendingLoad = _buildIndex;
        }

        internal static void RequestLoad(string _name)
        {
            int index = s_BuildScenes.FindIndex(s => s.name == _name);
            if (index < 0)
            {
                Debug.LogError("Scene '" + _name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            s_PendingLoad = index;
        }

        internal static bool IsSceneValid(int _handle) { return s_Loaded.ContainsKey(_handle); }
        internal static string SceneName(int _handle) { return s_Loaded.TryGetValue(_handle, out LoadedScene s) ? s.name : null; }
        internal static int SceneBuildIndex(int _handle) { return s_Loaded.TryGetValue(_handle, out LoadedScene s) ? s.buildIndex : -1; }

        /// <summary>Roots of the loaded scenes' objects, in creation order.</summary>
        private static GameObject[] Roots()
        {
            return s_Objects.Where(go => !go.m_Destroyed && go.m_Scene != PrefabScene && go.m_Transform.m_Parent is null).ToArray();
        }

        /// <summary>Unloads every scene but DontDestroyOnLoad, then composes the scene and wakes its objects.</summary>
        private static void LoadNow(int _buildIndex)
        {
            s_PendingLoad = -1;
            SceneEntry entry = s_BuildScenes[_buildIndex];
            foreach (GameObject root in Roots())
            {
                if (root.m_Scene != DontDestroyScene) DestroyTree(root);
            }
            foreach (int handle in s_Loaded.Keys.ToArray())
            {
                if (handle != DontDestroyScene) s_Loaded.Remove(handle);
            }
            s_Touching.Clear();
            Compact();

            int created = s_NextSceneHandle++;
            s_Loaded[created] = new LoadedScene { name = entry.name, buildIndex = _buildIndex };
            s_ActiveScene = created;
            s_Composing = true;
            try
            {
                entry.compose?.Invoke();
            }
            finally
            {
                s_Composing = false;
            }
            WakeComposed();
            Console.Out.WriteLine("Loaded scene " + entry.name);
            if (!s_FirstSceneLoaded)
            {
                s_FirstSceneLoaded = true;
                RunInitializers();
            }
        }

        /// <summary>After a compose: Awake then OnEnable for each component of every new active object.</summary>
        private static void WakeComposed()
        {
            List<GameObject> fresh = new List<GameObject>();
            foreach (GameObject go in s_Objects)
            {
                if (!go.m_Deferred) continue;
                go.m_Deferred = false;
                fresh.Add(go);
            }
            foreach (GameObject go in fresh)
            {
                if (!CanRun(go) || !go.activeInHierarchy) continue;
                for (int i = 0; i < go.m_Components.Count; ++i)
                {
                    if (!go.activeInHierarchy) break;
                    ActivateComponent(go.m_Components[i]);
                }
            }
        }

        /// <summary>Calls every static [RuntimeInitializeOnLoadMethod] method of the game's assemblies.</summary>
        private static void RunInitializers()
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic || assembly == typeof(Host).Assembly) continue;
                if (!assembly.GetReferencedAssemblies().Any(n => n.Name == "UnityEngine")) continue;
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type type in types)
                {
                    if (type.ContainsGenericParameters) continue;
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false) || method.GetParameters().Length != 0) continue;
                        Invoke(null, method, null);
                    }
                }
            }
        }

        internal static void DontDestroyOnLoad(Object _target)
        {
            GameObject go = _target as GameObject;
            if (go is null && _target is Component c) go = c.m_GameObject;
            if (go is null || go.m_Destroyed || go.m_Scene == PrefabScene) return;
            SetSceneTree(go.m_Transform.Root().m_GameObject, DontDestroyScene);
        }

        internal static void MoveToScene(GameObject _go, int _handle)
        {
            if (_go is null || _go.m_Destroyed) return;
            if (!IsSceneValid(_handle))
            {
                Debug.LogError("MoveGameObjectToScene: the scene is not valid");
                return;
            }
            SetSceneTree(_go.m_Transform.Root().m_GameObject, _handle);
        }

        private static void SetSceneTree(GameObject _go, int _scene)
        {
            bool fromPrefab = _go.m_Scene == PrefabScene;
            _go.m_Scene = _scene;
            if (_scene != PrefabScene)
            {
                if (fromPrefab) _go.m_Deferred = s_Composing;
                if (!_go.m_Listed)
                {
                    _go.m_Listed = true;
                    s_Objects.Add(_go);
                }
            }
            foreach (Transform child in _go.m_Transform.m_Children)
            {
                SetSceneTree(child.m_GameObject, _scene);
            }
        }
        #endregion

        #region objects and lifecycle
        private static bool Alive(GameObject _go) { return _go is not null && !_go.m_Destroyed; }

        /// <summary>True for objects of a loaded scene once their scene has been composed.</summary>
        internal static bool CanRun(GameObject _go)
        {
            return _go is not null && !_go.m_Destroyed && !_go.m_Deferred && _go.m_Scene != PrefabScene;
        }

        internal static void RegisterNew(GameObject _go)
        {
            _go.m_Scene = s_ActiveScene;
            _go.m_Deferred = s_Composing;
            _go.m_Listed = true;
            s_Objects.Add(_go);
        }

        internal static Component AddComponent(GameObject _go, Type _type)
        {
            if (_type == null || !typeof(Component).IsAssignableFrom(_type) || _type.IsAbstract)
            {
                throw new ArgumentException("AddComponent: " + (_type == null ? "null" : _type.Name) + " is not a component that can be added");
            }
            if (_type == typeof(Transform)) return _go.m_Transform;
            if (_type == typeof(RectTransform)) return MakeRect(_go);
            foreach (RequireComponent require in _type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (_go.GetComponent(require.m_Type) == null) AddComponent(_go, require.m_Type);
            }
            Component component = (Component)Activator.CreateInstance(_type, true);
            component.m_GameObject = _go;
            _go.m_Components.Add(component);
            if (CanRun(_go) && _go.activeInHierarchy) ActivateComponent(component);
            return component;
        }

        private static RectTransform MakeRect(GameObject _go)
        {
            if (_go.m_Transform is RectTransform existing) return existing;
            Transform old = _go.m_Transform;
            RectTransform rt = new RectTransform();
            rt.m_GameObject = _go;
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent is not null)
            {
                List<Transform> siblings = old.m_Parent.m_Children;
                siblings[siblings.FindIndex(t => ReferenceEquals(t, old))] = rt;
            }
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = rt;
                rt.m_Children.Add(child);
            }
            old.m_Children.Clear();
            _go.m_Transform = rt;
            _go.m_Components[0] = rt;
            return rt;
        }

        /// <summary>Awake (once) then OnEnable for a script; the restart hook for engine components.</summary>
        private static void ActivateComponent(Component _component)
        {
            if (_component.m_Destroyed) return;
            if (_component is MonoBehaviour mb)
            {
                if (!mb.m_Awoken)
                {
                    mb.m_Awoken = true;
                    CallMessage(mb, "Awake");
                }
                GameObject go = mb.m_GameObject;
                if (mb.m_Enabled && !mb.m_EnableCalled && !mb.m_Destroyed && CanRun(go) && go.activeInHierarchy)
                {
                    mb.m_EnableCalled = true;
                    mb.OnHostEnabled();
                    CallMessage(mb, "OnEnable");
                }
            }
            else if (_component is Behaviour b && b.m_Enabled)
            {
                b.OnHostEnabled();
            }
        }

        private static void ActivateTree(GameObject _go)
        {
            if (!CanRun(_go) || !_go.activeInHierarchy) return;
            for (int i = 0; i < _go.m_Components.Count; ++i)
            {
                if (!_go.activeInHierarchy) return;
                ActivateComponent(_go.m_Components[i]);
            }
            foreach (Transform child in _go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf) ActivateTree(child.m_GameObject);
            }
        }

        private static void DeactivateTree(GameObject _go)
        {
            foreach (Component c in _go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.m_EnableCalled)
                {
                    mb.m_EnableCalled = false;
                    CallMessage(mb, "OnDisable");
                }
            }
            StopCoroutinesOf(_go);
            foreach (Transform child in _go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf) DeactivateTree(child.m_GameObject);
            }
        }

        internal static void SetActive(GameObject _go, bool _value)
        {
            if (_go.m_ActiveSelf == _value) return;
            bool before = CanRun(_go) && _go.activeInHierarchy;
            _go.m_ActiveSelf = _value;
            bool after = CanRun(_go) && _go.activeInHierarchy;
            if (!before && after) ActivateTree(_go);
            else if (before && !after) DeactivateTree(_go);
        }

        internal static void SetEnabled(Behaviour _behaviour, bool _value)
        {
            if (_behaviour.m_Enabled == _value) return;
            _behaviour.m_Enabled = _value;
            GameObject go = _behaviour.m_GameObject;
            if (_behaviour.m_Destroyed || !CanRun(go) || !go.activeInHierarchy) return;
            if (_value) ActivateComponent(_behaviour);
            else if (_behaviour is MonoBehaviour mb && mb.m_EnableCalled)
            {
                mb.m_EnableCalled = false;
                CallMessage(mb, "OnDisable");
            }
        }

        internal static void Reparent(Transform _child, Transform _parent, bool _worldPositionStays)
        {
            if (_parent is not null && _parent.m_Destroyed) _parent = null;
            if (ReferenceEquals(_child.m_Parent, _parent)) return;
            for (Transform p = _parent; p is not null; p = p.m_Parent)
            {
                if (ReferenceEquals(p, _child))
                {
                    Debug.LogError("SetParent: a transform cannot become a child of itself or of its children");
                    return;
                }
            }
            GameObject go = _child.m_GameObject;
            bool before = CanRun(go) && go.activeInHierarchy;
            Vector3 worldPosition = _child.position;
            Quaternion worldRotation = _child.rotation;
            if (_child.m_Parent is not null) _child.m_Parent.m_Children.RemoveAll(t => ReferenceEquals(t, _child));
            _child.m_Parent = _parent;
            if (_parent is not null) _parent.m_Children.Add(_child);
            if (_worldPositionStays)
            {
                _child.position = worldPosition;
                _child.rotation = worldRotation;
            }
            if (_parent is not null && _parent.m_GameObject.m_Scene != go.m_Scene) SetSceneTree(go, _parent.m_GameObject.m_Scene);
            bool after = CanRun(go) && go.activeInHierarchy;
            if (!before && after) ActivateTree(go);
            else if (before && !after) DeactivateTree(go);
        }

        internal static void Destroy(Object _obj)
        {
            if (!Object.IsNull(_obj)) s_PendingDestroy.Add(_obj);
        }

        private static void DestroyNow(Object _obj)
        {
            if (Object.IsNull(_obj)) return;
            switch (_obj)
            {
                case GameObject go:
                    DestroyTree(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component component:
                    DestroyComponent(component);
                    break;
                default:
                    _obj.m_Destroyed = true;
                    break;
            }
        }

        private static void DestroyTree(GameObject _go)
        {
            bool live = CanRun(_go);
            if (live && _go.activeInHierarchy) DeactivateTree(_go);
            Transform parent = _go.m_Transform.m_Parent;
            if (parent is not null)
            {
                parent.m_Children.RemoveAll(t => ReferenceEquals(t, _go.m_Transform));
                _go.m_Transform.m_Parent = null;
            }
            DestroyInner(_go, live);
        }

        private static void DestroyInner(GameObject _go, bool _live)
        {
            if (_go.m_Destroyed) return;
            foreach (Component c in _go.m_Components.ToArray())
            {
                if (_live && c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) CallMessage(mb, "OnDestroy");
                c.m_Destroyed = true;
            }
            _go.m_Destroyed = true;
            StopCoroutinesOf(_go);
            foreach (Transform child in _go.m_Transform.m_Children.ToArray())
            {
                DestroyInner(child.m_GameObject, _live);
            }
        }

        private static void DestroyComponent(Component _component)
        {
            GameObject go = _component.m_GameObject;
            if (_component is MonoBehaviour mb)
            {
                if (mb.m_EnableCalled)
                {
                    mb.m_EnableCalled = false;
                    CallMessage(mb, "OnDisable");
                }
                StopAllCoroutines(mb);
                if (mb.m_Awoken && CanRun(go)) CallMessage(mb, "OnDestroy");
            }
            go.m_Components.RemoveAll(c => ReferenceEquals(c, _component));
            _component.m_Destroyed = true;
        }

        internal static void SendMessage(GameObject _go, string _method)
        {
            if (!Alive(_go) || !_go.activeInHierarchy) return;
            bool received = false;
            foreach (Component c in _go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                MethodInfo method = FindMethod(mb.GetType(), _method, 0);
                if (method == null) continue;
                received = true;
                Invoke(mb, method, null);
            }
            if (!received) Debug.LogError("SendMessage " + _method + " has no receiver!");
        }

        /// <summary>Calls a parameterless method by name (private and overriding ones too); exceptions are logged.</summary>
        internal static void CallMessage(object _target, string _name)
        {
            MethodInfo method = FindMethod(_target.GetType(), _name, 0);
            if (method != null) Invoke(_target, method, null);
        }

        private static void Invoke(object _target, MethodInfo _method, object[] _args)
        {
            try
            {
                _method.Invoke(_target, BindingFlags.DoNotWrapExceptions, null, _args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void Guard(Action _action)
        {
            try
            {
                _action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static MethodInfo FindMethod(Type _type, string _name, int _parameters)
        {
            var key = (_type, _name, _parameters);
            if (s_Methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = _type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name == _name && !m.IsGenericMethodDefinition && m.GetParameters().Length == _parameters)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            s_Methods[key] = found;
            return found;
        }
        #endregion

        #region finding
        internal static GameObject Find(string _name)
        {
            if (string.IsNullOrEmpty(_name)) return null;
            bool rooted = _name[0] == '/';
            string[] parts = _name.Trim('/').Split('/');
            string last = parts[parts.Length - 1];
            foreach (GameObject go in s_Objects)
            {
                if (go.m_Name != last || !CanRun(go) || !go.activeInHierarchy) continue;
                Transform t = go.m_Transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; --i)
                {
                    t = t.m_Parent;
                    ok = t is not null && t.m_GameObject.m_Name == parts[i];
                }
                if (ok && rooted && t.m_Parent is not null) ok = false;
                if (ok) return go;
            }
            return null;
        }

        internal static List<Object> FindObjectsOfType(Type _type, bool _includeInactive)
        {
            List<Object> result = new List<Object>();
            foreach (GameObject go in s_Objects)
            {
                if (go.m_Destroyed || go.m_Scene == PrefabScene || (!_includeInactive && !go.activeInHierarchy)) continue;
                if (_type.IsInstanceOfType(go))
                {
                    result.Add(go);
                    continue;
                }
                foreach (Component c in go.m_Components)
                {
                    if (!c.m_Destroyed && _type.IsInstanceOfType(c)) result.Add(c);
                }
            }
            return result;
        }
        #endregion

        #region instantiate and serialized fields
        /// <summary>Clones the hierarchy and its serialized fields, re-pointing references inside it at the clones.</summary>
        internal static Object Instantiate(Object _original, Transform _parent)
        {
            if (Object.IsNull(_original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (_original is ScriptableObject so)
            {
                ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance));
                copy.m_Name = so.m_Name + "(Clone)";
                return copy;
            }
            GameObject source = _original as GameObject;
            if (source is null && _original is Component component) source = component.m_GameObject;
            if (source is null)
            {
                Object asset = _original.CloneRaw();
                asset.m_Name = _original.m_Name + "(Clone)";
                return asset;
            }
            if (_parent is not null && _parent.m_Destroyed) _parent = null;

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            int scene = _parent is not null ? _parent.m_GameObject.m_Scene : s_ActiveScene;
            GameObject root = CloneTree(source, map, scene);
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
            {
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
            }
            root.m_Name = source.m_Name + "(Clone)";

            Transform rt = root.m_Transform;
            if (_parent is null)
            {
                rt.m_LocalPosition = source.m_Transform.position;
                rt.m_LocalRotation = source.m_Transform.rotation;
            }
            else
            {
                rt.m_Parent = _parent;
                _parent.m_Children.Add(rt);
            }
            ListTree(root, s_Composing);
            if (CanRun(root) && root.activeInHierarchy) ActivateTree(root);
            return _original is GameObject ? root : map[_original];
        }

        private static GameObject CloneTree(GameObject _source, Dictionary<Object, Object> _map, int _scene)
        {
            bool rect = _source.m_Transform is RectTransform;
            GameObject copy = new GameObject(_source.m_Name, rect, _scene);
            copy.m_ActiveSelf = _source.m_ActiveSelf;
            copy.tag = _source.tag;
            Transform from = _source.m_Transform, to = copy.m_Transform;
            to.m_LocalPosition = from.m_LocalPosition;
            to.m_LocalRotation = from.m_LocalRotation;
            to.m_LocalScale = from.m_LocalScale;
            if (rect)
            {
                ((RectTransform)to).m_SizeDelta = ((RectTransform)from).m_SizeDelta;
                ((RectTransform)to).m_Pivot = ((RectTransform)from).m_Pivot;
            }
            _map[_source] = copy;
            _map[from] = to;
            foreach (Component c in _source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.m_GameObject = copy;
                copy.m_Components.Add(clone);
                _map[c] = clone;
            }
            foreach (Transform child in from.m_Children)
            {
                if (child.m_GameObject.m_Destroyed) continue;
                GameObject childCopy = CloneTree(child.m_GameObject, _map, _scene);
                childCopy.m_Transform.m_Parent = to;
                to.m_Children.Add(childCopy.m_Transform);
            }
            return copy;
        }

        private static void ListTree(GameObject _go, bool _deferred)
        {
            if (_go.m_Scene == PrefabScene) return;
            _go.m_Deferred = _deferred;
            if (!_go.m_Listed)
            {
                _go.m_Listed = true;
                s_Objects.Add(_go);
            }
            foreach (Transform child in _go.m_Transform.m_Children) ListTree(child.m_GameObject, _deferred);
        }

        private static void CopyFields(object _from, object _to, Dictionary<Object, Object> _map)
        {
            foreach (FieldInfo f in SerializedFields(_from.GetType()))
            {
                f.SetValue(_to, CopyValue(f.GetValue(_from), _map, 0));
            }
        }

        private static object CopyValue(object _value, Dictionary<Object, Object> _map, int _depth)
        {
            if (_value == null) return null;
            if (_value is Object uo) return _map.TryGetValue(uo, out Object mapped) ? mapped : uo;
            Type type = _value.GetType();
            if (type.IsPrimitive || type.IsEnum || _value is string || _value is decimal) return _value;
            if (_value is Events.UnityEventBase unityEvent) return unityEvent.HostClone(_map);
            if (type.IsArray)
            {
                Array array = (Array)_value;
                Array result = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; ++i) result.SetValue(CopyValue(array.GetValue(i), _map, _depth + 1), i);
                return result;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList result = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)_value) result.Add(CopyValue(item, _map, _depth + 1));
                return result;
            }
            if (type.IsValueType && type.Namespace == "UnityEngine") return _value;
            if (_depth > 7) return null;
            object copy = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            foreach (FieldInfo f in SerializedFields(type))
            {
                f.SetValue(copy, CopyValue(f.GetValue(_value), _map, _depth + 1));
            }
            return copy;
        }

        /// <summary>The fields the engine would serialize: public or [SerializeField], not [NonSerialized], of a serializable type.</summary>
        private static FieldInfo[] SerializedFields(Type _type)
        {
            if (s_Fields.TryGetValue(_type, out FieldInfo[] cached)) return cached;
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = _type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (!IsSerializableType(f.FieldType)) continue;
                    fields.Add(f);
                }
            }
            cached = fields.ToArray();
            s_Fields[_type] = cached;
            return cached;
        }

        private static bool IsSerializableType(Type _type)
        {
            if (_type.IsPrimitive || _type.IsEnum || _type == typeof(string) || _type == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(_type) || typeof(Events.UnityEventBase).IsAssignableFrom(_type)) return true;
            if (_type.IsArray)
            {
                Type element = _type.GetElementType();
                return _type.GetArrayRank() == 1 && !element.IsArray && !IsList(element) && IsSerializableType(element);
            }
            if (IsList(_type))
            {
                Type element = _type.GetGenericArguments()[0];
                return !element.IsArray && !IsList(element) && IsSerializableType(element);
            }
            if (typeof(Delegate).IsAssignableFrom(_type) || _type.IsInterface || _type.IsAbstract || _type.IsPointer) return false;
            if (_type.IsValueType && _type.Namespace == "UnityEngine") return true;
            if (_type.Namespace != null && _type.Namespace.StartsWith("System", StringComparison.Ordinal)) return false;
            return _type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static bool IsList(Type _type) { return _type.IsGenericType && _type.GetGenericTypeDefinition() == typeof(List<>); }

        private static object ConvertValue(object _value, Type _type, string _field)
        {
            if (_value == null)
            {
                if (_type.IsValueType) throw new ArgumentException("Set: " + _field + " cannot be null");
                return null;
            }
            if (_type.IsInstanceOfType(_value)) return _value;
            throw new ArgumentException("Set: a " + _value.GetType().Name + " cannot go into " + _field + " (" + _type.Name + ")");
        }
        #endregion

        #region reset
        private static void ResetState()
        {
            s_BuildScenes.Clear();
            s_Loaded.Clear();
            s_Loaded[DontDestroyScene] = new LoadedScene { name = "DontDestroyOnLoad", buildIndex = -1 };
            s_NextSceneHandle = 2;
            int untitled = s_NextSceneHandle++;
            s_Loaded[untitled] = new LoadedScene { name = string.Empty, buildIndex = -1 };
            s_ActiveScene = untitled;
            s_PendingLoad = -1;
            s_Composing = false;
            s_FirstSceneLoaded = false;
            s_Quit = false;
            s_Objects.Clear();
            s_PendingDestroy.Clear();
            s_Coroutines.Clear();
            s_Dirty.Clear();
            s_Touching = new Dictionary<long, Collider[]>();
            s_Assets.Clear();
            Time.s_FrameCount = 0;
            Input.Reset();
            Screen.Reset();
        }
        #endregion
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>A loaded scene (or none: objects of a prefab have an invalid scene). DontDestroyOnLoad objects are in a scene of that name.</summary>
    public struct Scene
    {
        internal readonly int m_Handle;

        internal Scene(int _handle) { m_Handle = _handle; }

        public string name { get { return Host.SceneName(m_Handle); } }
        public int buildIndex { get { return Host.SceneBuildIndex(m_Handle); } }
        public bool IsValid() { return Host.IsSceneValid(m_Handle); }
    }

    /// <summary>Scene loading by name or build index; a load takes effect at the end of the frame.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Host.RequestLoad(sceneName); }
        public static void LoadScene(int sceneBuildIndex) { Host.RequestLoad(sceneBuildIndex); }
        public static Scene GetActiveScene() { return new Scene(Host.s_ActiveScene); }

        /// <summary>Moves the object's root (a DontDestroyOnLoad one too) into the scene, so it goes when that scene unloads.</summary>
        public static void MoveGameObjectToScene(GameObject go, Scene scene) { Host.MoveToScene(go, scene.m_Handle); }
    }
}
