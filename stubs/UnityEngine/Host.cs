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

        private static readonly List<SceneEntry> buildScenes = new List<SceneEntry>();
        private static readonly Dictionary<int, LoadedScene> loadedScenes = new Dictionary<int, LoadedScene>();
        private static int nextSceneHandle;
        internal static int activeScene;
        private static int pendingLoad = -1;
        internal static bool composing;
        private static bool firstSceneLoaded;
        internal static bool quit;
        private static string dataPath;

        /// <summary>Every object of a loaded scene (DontDestroyOnLoad included), in creation order.</summary>
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Graphic> dirtyGraphics = new List<Graphic>();
        private static Dictionary<long, Collider[]> touching = new Dictionary<long, Collider[]>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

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
                if (!string.IsNullOrEmpty(dataPath)) return dataPath;
                string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);
                // Without a set path this gives LocalApplicationData joined with the entry
                // assembly's name, or an empty name when there is no entry assembly; Unity builds
                // the path from the company and product names in the player settings.
                return Path.Combine(root, Assembly.GetEntryAssembly()?.GetName().Name ?? string.Empty);
            }
            set { dataPath = value; }
        }

        /// <summary>Registers a scene in build order (index 0 first) with the method that composes it.</summary>
        public static void AddScene(string _name, Action _compose)
        {
            buildScenes.Add(new SceneEntry { name = _name, compose = _compose });
        }

        /// <summary>Loads scene 0, then runs one typed command a line until the end of input or Application.Quit.</summary>
        public static void Run(TextReader _input)
        {
            Boot();
            string line;
            while (!quit && (line = _input.ReadLine()) != null)
            {
                Execute(line);
            }
        }

        /// <summary>Loads scene 0 and runs one frame.</summary>
        public static void Boot()
        {
            LoadNow(0);
            RunFrame(null);
        }

        /// <summary>Runs one typed command line (wait, click, set, drag, key, hold, show; '#' starts a comment).</summary>
        public static void Execute(string _line)
        {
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

        /// <summary>Sets a field (private [SerializeField] ones too) by name, as a saved scene would set it.</summary>
        public static T Set<T>(T _target, string _field, object _value)
        {
            for (Type t = _target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(_field, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null)
                {
                    f.SetValue(_target, _value);
                    return _target;
                }
            }
            throw new ArgumentException(_target.GetType().Name + " has no field named " + _field);
        }
        #endregion

        #region typed input
        private static string JoinName(string[] _words, int _start, int _count)
        {
            return _count <= 0 ? string.Empty : string.Join(" ", _words, _start, _count);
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
            for (int i = 0; i < frames && !quit; ++i) RunFrame(null);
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
            Vector3 position = go.ownTransform.position;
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
            if (selectable != null && !selectable.interactable) Console.Out.WriteLine("click: " + _name + " is not interactable");
            SendHandlers<IPointerClickHandler>(target, h => h.OnPointerClick(data));
        }

        /// <summary>The object itself or its nearest ancestor that has an active handler of type T.</summary>
        private static GameObject HandlerObject<T>(GameObject _go) where T : class
        {
            for (Transform t = _go.ownTransform; t is not null; t = t.parentNode)
            {
                foreach (Component c in t.owner.parts)
                {
                    if (c is T && !c.destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled)) return t.owner;
                }
            }
            return null;
        }

        private static void SendHandlers<T>(GameObject _go, Action<T> _call) where T : class
        {
            if (_go is null) return;
            foreach (Component c in _go.parts.ToArray())
            {
                if (c is T handler && !c.destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled)) Guard(() => _call(handler));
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
                if (!slider.isActiveAndEnabled || !slider.interactable) Console.Out.WriteLine("set: " + name + " is not interactable");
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
            Vector2 start = go.ownTransform.position;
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
            for (int i = 0; i < frames && !quit; ++i)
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
                ShowTree(root, root.objectName);
            }
        }

        private static void ShowTree(GameObject _go, string _path)
        {
            if (!_go.selfActive) return;
            foreach (Component c in _go.parts)
            {
                if (c.destroyed || (c is Behaviour b && !b.isEnabled)) continue;
                switch (c)
                {
                    case Text text:
                        Console.Out.WriteLine("Text " + _path + ": " + (text.text ?? string.Empty).Replace("\r\n", "\\n").Replace("\n", "\\n"));
                        break;
                    case Button button:
                        Console.Out.WriteLine("Button " + _path + ": " + (button.interactable ? "interactable" : "not interactable"));
                        break;
                    case Toggle toggle:
                        Console.Out.WriteLine("Toggle " + _path + ": " + (toggle.isOn ? "on" : "off") + ", " + (toggle.interactable ? "interactable" : "not interactable"));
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
            foreach (Transform child in _go.ownTransform.children.ToArray())
            {
                ShowTree(child.owner, _path + "/" + child.owner.objectName);
            }
        }
        #endregion

        #region frame loop
        /// <summary>Runs one frame; _ui runs after FixedUpdate and the triggers, before Update (as the event system does).</summary>
        internal static void RunFrame(Action _ui)
        {
            Time.frame++;

            RunStarts();
            // FixedUpdate runs exactly once a frame here, in step with Update; Unity runs it on
            // the fixed timestep, so a Unity frame may see no call or several.
            Broadcast("FixedUpdate");
            StepPhysics();
            if (_ui != null) Guard(_ui);
            // Only Update is broadcast after the UI step; this stub never calls LateUpdate, which
            // Unity sends to every enabled script after Update each frame.
            Broadcast("Update");
            TickComponents();
            StepCoroutines();

            ProcessDestroys();
            RebuildGraphics();
            // A requested load completes before this frame ends, so the new scene's Awake and
            // OnEnable have already run when the next command starts; Unity finishes a LoadScene
            // in the following frame.
            if (pendingLoad >= 0) LoadNow(pendingLoad);
            Compact();
            Input.EndFrame();
        }

        private static void RunStarts()
        {
            int count = objects.Count;
            for (int i = 0; i < count; ++i)
            {
                GameObject go = objects[i];
                if (!CanRun(go)) continue;
                for (int j = 0; j < go.parts.Count; ++j)
                {
                    if (go.parts[j] is MonoBehaviour mb && mb.onEnableSent && !mb.started && !mb.destroyed)
                    {
                        mb.started = true;
                        CallMessage(mb, "Start");
                    }
                }
            }
        }

        private static void Broadcast(string _message)
        {
            int count = objects.Count;
            for (int i = 0; i < count; ++i)
            {
                GameObject go = objects[i];
                if (!CanRun(go)) continue;
                for (int j = 0; j < go.parts.Count; ++j)
                {
                    if (go.parts[j] is MonoBehaviour mb && mb.started && mb.onEnableSent && !mb.destroyed)
                    {
                        CallMessage(mb, _message);
                    }
                }
            }
        }

        private static void TickComponents()
        {
            int count = objects.Count;
            for (int i = 0; i < count; ++i)
            {
                GameObject go = objects[i];
                if (!CanRun(go) || !go.activeInHierarchy) continue;
                for (int j = 0; j < go.parts.Count; ++j)
                {
                    if (go.parts[j] is Behaviour b && b.isEnabled && !b.destroyed) b.OnHostTick(Time.deltaTime);
                }
            }
        }

        private static void StepCoroutines()
        {
            Coroutine[] running = coroutines.ToArray();
            foreach (Coroutine co in running)
            {
                if (co.done) continue;
                MonoBehaviour script = co.starter;
                if (script.destroyed || !script.owner.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (co.lastStepFrame == Time.frame) continue;
                Step(co);
            }
        }

        /// <summary>Runs a coroutine up to its next yield: null or a number waits a frame, a nested IEnumerator runs inside it.</summary>
        private static void Step(Coroutine _co)
        {
            _co.lastStepFrame = Time.frame;
            while (_co.stack.Count > 0)
            {
                if (_co.done) return;
                IEnumerator top = _co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    _co.done = true;
                    return;
                }
                if (_co.done) return;
                if (!moved)
                {
                    _co.stack.Pop();
                    continue;
                }
                if (!(top.Current is IEnumerator nested)) return;
                _co.stack.Push(nested);
            }
            _co.done = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour _owner, IEnumerator _routine)
        {
            Coroutine co = new Coroutine(_owner, _routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopAllCoroutines(MonoBehaviour _owner)
        {
            foreach (Coroutine co in coroutines)
            {
                if (ReferenceEquals(co.starter, _owner)) co.done = true;
            }
        }

        private static void StopCoroutinesOf(GameObject _go)
        {
            foreach (Coroutine co in coroutines)
            {
                if (ReferenceEquals(co.starter.owner, _go)) co.done = true;
            }
        }

        /// <summary>Once a frame: OnTriggerEnter on both objects when their box colliders begin to overlap (once per pair of objects).</summary>
        private static void StepPhysics()
        {
            // Any two enabled colliders on different objects count here, with no isTrigger or
            // Rigidbody check, and only OnTriggerEnter is ever sent; Unity needs a trigger
            // collider and a Rigidbody, and it also sends OnTriggerStay and OnTriggerExit.
            List<Collider> colliders = new List<Collider>();
            int count = objects.Count;
            for (int i = 0; i < count; ++i)
            {
                GameObject go = objects[i];
                if (!CanRun(go) || !go.activeInHierarchy) continue;
                foreach (Component c in go.parts)
                {
                    if (c is Collider col && col.isEnabled && !col.destroyed) colliders.Add(col);
                }
            }
            if (colliders.Count == 0 && touching.Count == 0) return;

            Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
            for (int i = 0; i < colliders.Count; ++i)
            {
                for (int j = i + 1; j < colliders.Count; ++j)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (ReferenceEquals(a.owner, b.owner) || !Overlap(a, b)) continue;
                    int ia = a.owner.id, ib = b.owner.id;
                    // The smaller object id goes in the upper 32 bits and the larger in the lower,
                    // so two objects with several overlapping colliders enter once per object
                    // pair; Unity sends one message per collider pair.
                    long key = ia < ib ? ((long)ia << 32) | (uint)ib : ((long)ib << 32) | (uint)ia;
                    if (!now.ContainsKey(key)) now[key] = ia < ib ? new[] { a, b } : new[] { b, a };
                }
            }
            Dictionary<long, Collider[]> before = touching;
            touching = now;
            foreach (KeyValuePair<long, Collider[]> pair in now)
            {
                if (before.ContainsKey(pair.Key)) continue;
                SendTrigger(pair.Value[0], pair.Value[1]);
                SendTrigger(pair.Value[1], pair.Value[0]);
            }
        }

        private static bool Overlap(Collider _a, Collider _b)
        {
            Vector3 ca = _a.owner.ownTransform.position, cb = _b.owner.ownTransform.position;
            // Boxes are centred on the object's world position and aligned to the axes, with size
            // taken as given, so rotation and scale are ignored, unlike a Unity BoxCollider.
            Vector3 ha = _a.size * 0.5f, hb = _b.size * 0.5f;
            return Math.Abs(ca.x - cb.x) <= Math.Abs(ha.x) + Math.Abs(hb.x)
                && Math.Abs(ca.y - cb.y) <= Math.Abs(ha.y) + Math.Abs(hb.y)
                && Math.Abs(ca.z - cb.z) <= Math.Abs(ha.z) + Math.Abs(hb.z);
        }

        /// <summary>OnTriggerEnter(Collider other) on every awake script of the object (disabled ones too).</summary>
        private static void SendTrigger(Collider _self, Collider _other)
        {
            GameObject go = _self.owner;
            if (!Alive(go)) return;
            foreach (Component c in go.parts.ToArray())
            {
                if (!(c is MonoBehaviour mb) || !mb.awoken || mb.destroyed) continue;
                MethodInfo method = FindMethod(mb.GetType(), "OnTriggerEnter", typeof(Collider));
                if (method != null) Invoke(mb, method, new object[] { _other });
            }
        }

        private static void ProcessDestroys()
        {
            if (pendingDestroy.Count == 0) return;
            Object[] due = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (Object o in due) DestroyNow(o);
        }

        private static void RebuildGraphics()
        {
            if (dirtyGraphics.Count == 0) return;
            Graphic[] dirty = dirtyGraphics.ToArray();
            dirtyGraphics.Clear();
            foreach (Graphic g in dirty)
            {
                g.dirty = false;
                if (g.destroyed || !CanRun(g.owner) || !g.isActiveAndEnabled) continue;
                Guard(g.HostRebuild);
            }
        }

        internal static void MarkDirty(Graphic _graphic)
        {
            if (_graphic.dirty) return;
            _graphic.dirty = true;
            dirtyGraphics.Add(_graphic);
        }

        private static void Compact()
        {
            objects.RemoveAll(go =>
            {
                bool drop = go.destroyed || go.sceneHandle == PrefabScene;
                if (drop) go.listed = false;
                return drop;
            });
            coroutines.RemoveAll(co => co.done);
        }
        #endregion

        #region scenes
        internal static void RequestLoad(int _buildIndex)
        {
            pendingLoad = _buildIndex;
        }

        internal static void RequestLoad(string _name)
        {
            // An unknown name leaves pendingLoad at -1, so nothing loads and nothing is logged;
            // Unity logs an error that the scene cannot be loaded.
            pendingLoad = buildScenes.FindIndex(s => s.name == _name);
        }

        internal static bool IsSceneValid(int _handle) { return loadedScenes.ContainsKey(_handle); }
        internal static string SceneName(int _handle) { return loadedScenes.TryGetValue(_handle, out LoadedScene s) ? s.name : null; }
        internal static int SceneBuildIndex(int _handle) { return loadedScenes.TryGetValue(_handle, out LoadedScene s) ? s.buildIndex : -1; }

        /// <summary>Roots of the loaded scenes' objects, in creation order.</summary>
        private static GameObject[] Roots()
        {
            return objects.Where(go => !go.destroyed && go.sceneHandle != PrefabScene && go.ownTransform.parentNode is null).ToArray();
        }

        /// <summary>Unloads every scene but DontDestroyOnLoad, then composes the scene and wakes its objects.</summary>
        private static void LoadNow(int _buildIndex)
        {
            pendingLoad = -1;
            // A build index past the registered scenes throws here, at the end of the requesting
            // frame; Unity logs an error instead.
            SceneEntry entry = buildScenes[_buildIndex];
            foreach (GameObject root in Roots())
            {
                if (root.sceneHandle != DontDestroyScene) DestroyTree(root);
            }
            foreach (int handle in loadedScenes.Keys.ToArray())
            {
                if (handle != DontDestroyScene) loadedScenes.Remove(handle);
            }
            touching.Clear();
            Compact();

            int created = nextSceneHandle++;
            loadedScenes[created] = new LoadedScene { name = entry.name, buildIndex = _buildIndex };
            activeScene = created;
            composing = true;
            try
            {
                entry.compose?.Invoke();
            }
            finally
            {
                composing = false;
            }
            WakeComposed();
            Console.Out.WriteLine("Loaded scene " + entry.name);
            if (!firstSceneLoaded)
            {
                firstSceneLoaded = true;
                RunInitializers();
            }
        }

        /// <summary>After a compose: Awake then OnEnable for each component of every new active object.</summary>
        private static void WakeComposed()
        {
            List<GameObject> fresh = new List<GameObject>();
            foreach (GameObject go in objects)
            {
                if (!go.deferred) continue;
                go.deferred = false;
                fresh.Add(go);
            }
            foreach (GameObject go in fresh)
            {
                if (!CanRun(go) || !go.activeInHierarchy) continue;
                for (int i = 0; i < go.parts.Count; ++i)
                {
                    if (!go.activeInHierarchy) break;
                    ActivateComponent(go.parts[i]);
                }
            }
        }

        /// <summary>Calls every static [RuntimeInitializeOnLoadMethod] method of the game's assemblies.</summary>
        private static void RunInitializers()
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic || !assembly.GetReferencedAssemblies().Any(n => n.Name == "UnityEngine")) continue;
                foreach (Type type in assembly.GetTypes())
                {
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // The attribute's load type is not read, so every marked method runs once,
                        // after the first scene has had Awake and OnEnable and before any Start;
                        // Unity runs BeforeSceneLoad and its other load types at their own points.
                        if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false)) Invoke(null, method, null);
                    }
                }
            }
        }

        internal static void DontDestroyOnLoad(Object _target)
        {
            GameObject go = _target as GameObject;
            if (go is null && _target is Component c) go = c.owner;
            if (go is null || go.destroyed || go.sceneHandle == PrefabScene) return;
            // A child object, or a component on one, takes its whole root hierarchy along here;
            // Unity logs a warning that DontDestroyOnLoad only works on root objects or components
            // on them.
            SetSceneTree(go.ownTransform.Root().owner, DontDestroyScene);
        }

        internal static void MoveToScene(GameObject _go, int _handle)
        {
            // Any object moves with its whole root hierarchy, and the handle is not checked
            // against the loaded scenes; Unity's MoveGameObjectToScene accepts only a root object
            // and a valid loaded scene.
            SetSceneTree(_go.ownTransform.Root().owner, _handle);
        }

        private static void SetSceneTree(GameObject _go, int _scene)
        {
            bool fromPrefab = _go.sceneHandle == PrefabScene;
            _go.sceneHandle = _scene;
            if (_scene != PrefabScene)
            {
                if (fromPrefab) _go.deferred = composing;
                if (!_go.listed)
                {
                    _go.listed = true;
                    objects.Add(_go);
                }
            }
            foreach (Transform child in _go.ownTransform.children)
            {
                SetSceneTree(child.owner, _scene);
            }
        }
        #endregion

        #region objects and lifecycle
        private static bool Alive(GameObject _go) { return _go is not null && !_go.destroyed; }

        /// <summary>True for objects of a loaded scene once their scene has been composed.</summary>
        internal static bool CanRun(GameObject _go)
        {
            return _go is not null && !_go.destroyed && !_go.deferred && _go.sceneHandle != PrefabScene;
        }

        internal static void RegisterNew(GameObject _go)
        {
            _go.sceneHandle = activeScene;
            _go.deferred = composing;
            _go.listed = true;
            objects.Add(_go);
        }

        internal static Component AddComponent(GameObject _go, Type _type)
        {
            if (_type == typeof(RectTransform)) return MakeRect(_go);
            foreach (RequireComponent require in _type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (_go.GetComponent(require.type) == null) AddComponent(_go, require.type);
            }
            Component component = (Component)Activator.CreateInstance(_type, true);
            component.owner = _go;
            _go.parts.Add(component);
            if (CanRun(_go) && _go.activeInHierarchy) ActivateComponent(component);
            return component;
        }

        private static RectTransform MakeRect(GameObject _go)
        {
            if (_go.ownTransform is RectTransform existing) return existing;
            Transform old = _go.ownTransform;
            RectTransform rt = new RectTransform();
            rt.owner = _go;
            rt.localPos = old.localPos;
            rt.localRot = old.localRot;
            rt.localScaling = old.localScaling;
            rt.parentNode = old.parentNode;
            if (old.parentNode is not null)
            {
                List<Transform> siblings = old.parentNode.children;
                siblings[siblings.FindIndex(t => ReferenceEquals(t, old))] = rt;
            }
            foreach (Transform child in old.children)
            {
                child.parentNode = rt;
                rt.children.Add(child);
            }
            old.children.Clear();
            _go.ownTransform = rt;
            _go.parts[0] = rt;
            return rt;
        }

        /// <summary>Awake (once) then OnEnable for a script; the restart hook for the built-in components.</summary>
        private static void ActivateComponent(Component _component)
        {
            if (_component.destroyed) return;
            if (_component is MonoBehaviour mb)
            {
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    CallMessage(mb, "Awake");
                }
                GameObject go = mb.owner;
                if (mb.isEnabled && !mb.onEnableSent && !mb.destroyed && CanRun(go) && go.activeInHierarchy)
                {
                    mb.onEnableSent = true;
                    mb.OnHostEnabled();
                    CallMessage(mb, "OnEnable");
                }
            }
            else if (_component is Behaviour b && b.isEnabled)
            {
                b.OnHostEnabled();
            }
        }

        private static void ActivateTree(GameObject _go)
        {
            if (!CanRun(_go) || !_go.activeInHierarchy) return;
            for (int i = 0; i < _go.parts.Count; ++i)
            {
                if (!_go.activeInHierarchy) return;
                ActivateComponent(_go.parts[i]);
            }
            foreach (Transform child in _go.ownTransform.children.ToArray())
            {
                if (child.owner.selfActive) ActivateTree(child.owner);
            }
        }

        private static void DeactivateTree(GameObject _go)
        {
            foreach (Component c in _go.parts.ToArray())
            {
                if (c is MonoBehaviour mb && mb.onEnableSent)
                {
                    mb.onEnableSent = false;
                    CallMessage(mb, "OnDisable");
                }
            }
            StopCoroutinesOf(_go);
            foreach (Transform child in _go.ownTransform.children.ToArray())
            {
                if (child.owner.selfActive) DeactivateTree(child.owner);
            }
        }

        internal static void SetActive(GameObject _go, bool _value)
        {
            if (_go.selfActive == _value) return;
            bool before = CanRun(_go) && _go.activeInHierarchy;
            _go.selfActive = _value;
            bool after = CanRun(_go) && _go.activeInHierarchy;
            if (!before && after) ActivateTree(_go);
            else if (before && !after) DeactivateTree(_go);
        }

        internal static void SetEnabled(Behaviour _behaviour, bool _value)
        {
            if (_behaviour.isEnabled == _value) return;
            _behaviour.isEnabled = _value;
            GameObject go = _behaviour.owner;
            if (_behaviour.destroyed || !CanRun(go) || !go.activeInHierarchy) return;
            if (_value) ActivateComponent(_behaviour);
            else if (_behaviour is MonoBehaviour mb && mb.onEnableSent)
            {
                mb.onEnableSent = false;
                CallMessage(mb, "OnDisable");
            }
        }

        internal static void Reparent(Transform _child, Transform _parent, bool _worldPositionStays)
        {
            if (ReferenceEquals(_child.parentNode, _parent)) return;
            GameObject go = _child.owner;
            bool before = CanRun(go) && go.activeInHierarchy;
            Vector3 worldPosition = _child.position;
            Quaternion worldRotation = _child.rotation;
            if (_child.parentNode is not null) _child.parentNode.children.RemoveAll(t => ReferenceEquals(t, _child));
            _child.parentNode = _parent;
            if (_parent is not null) _parent.children.Add(_child);
            if (_worldPositionStays)
            {
                _child.position = worldPosition;
                _child.rotation = worldRotation;
            }
            if (_parent is not null && _parent.owner.sceneHandle != go.sceneHandle) SetSceneTree(go, _parent.owner.sceneHandle);
            bool after = CanRun(go) && go.activeInHierarchy;
            if (!before && after) ActivateTree(go);
            else if (before && !after) DeactivateTree(go);
        }

        internal static void Destroy(Object _obj)
        {
            if (!Object.IsNull(_obj)) pendingDestroy.Add(_obj);
        }

        private static void DestroyNow(Object _obj)
        {
            if (Object.IsNull(_obj)) return;
            if (_obj is GameObject go) DestroyTree(go);
            else if (_obj is Component c) DestroyComponent(c);
            else _obj.destroyed = true;
        }

        private static void DestroyTree(GameObject _go)
        {
            bool live = CanRun(_go);
            if (live && _go.activeInHierarchy) DeactivateTree(_go);
            Transform parent = _go.ownTransform.parentNode;
            if (parent is not null)
            {
                parent.children.RemoveAll(t => ReferenceEquals(t, _go.ownTransform));
                _go.ownTransform.parentNode = null;
            }
            DestroyInner(_go, live);
        }

        private static void DestroyInner(GameObject _go, bool _live)
        {
            if (_go.destroyed) return;
            foreach (Component c in _go.parts.ToArray())
            {
                if (_live && c is MonoBehaviour mb && mb.awoken && !mb.destroyed) CallMessage(mb, "OnDestroy");
                c.destroyed = true;
            }
            _go.destroyed = true;
            StopCoroutinesOf(_go);
            foreach (Transform child in _go.ownTransform.children.ToArray())
            {
                DestroyInner(child.owner, _live);
            }
        }

        private static void DestroyComponent(Component _component)
        {
            GameObject go = _component.owner;
            if (_component is MonoBehaviour mb)
            {
                if (mb.onEnableSent)
                {
                    mb.onEnableSent = false;
                    CallMessage(mb, "OnDisable");
                }
                StopAllCoroutines(mb);
                if (mb.awoken && CanRun(go)) CallMessage(mb, "OnDestroy");
            }
            // A Transform is removed from the parts like any other component here; Unity refuses
            // to destroy a Transform and logs an error.
            go.parts.RemoveAll(c => ReferenceEquals(c, _component));
            _component.destroyed = true;
        }

        internal static void SendMessage(GameObject _go, string _method)
        {
            // A method that no script has is skipped without any message; Unity's default
            // SendMessage logs an error when there is no receiver.
            if (!Alive(_go) || !_go.activeInHierarchy) return;
            foreach (Component c in _go.parts.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                MethodInfo method = FindMethod(mb.GetType(), _method);
                if (method != null) Invoke(mb, method, null);
            }
        }

        /// <summary>Calls a parameterless method by name (private and overriding ones too); exceptions are logged.</summary>
        internal static void CallMessage(object _target, string _name)
        {
            MethodInfo method = FindMethod(_target.GetType(), _name);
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

        /// <summary>The instance method of that name and parameter types, declared by the script's class or a base of it.</summary>
        private static MethodInfo FindMethod(Type _type, string _name, params Type[] _parameters)
        {
            for (Type t = _type; t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(_name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, _parameters, null);
                if (m != null) return m;
            }
            return null;
        }
        #endregion

        #region finding
        internal static GameObject Find(string _name)
        {
            if (string.IsNullOrEmpty(_name)) return null;
            string[] parts = _name.Split('/');
            string last = parts[parts.Length - 1];
            foreach (GameObject go in objects)
            {
                if (go.objectName != last || !CanRun(go) || !go.activeInHierarchy) continue;
                Transform t = go.ownTransform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; --i)
                {
                    t = t.parentNode;
                    ok = t is not null && t.owner.objectName == parts[i];
                }
                if (ok) return go;
            }
            return null;
        }

        internal static List<Object> FindObjectsOfType(Type _type, bool _includeInactive)
        {
            List<Object> result = new List<Object>();
            foreach (GameObject go in objects)
            {
                if (go.destroyed || go.sceneHandle == PrefabScene || (!_includeInactive && !go.activeInHierarchy)) continue;
                if (_type.IsInstanceOfType(go))
                {
                    result.Add(go);
                    continue;
                }
                foreach (Component c in go.parts)
                {
                    if (!c.destroyed && _type.IsInstanceOfType(c)) result.Add(c);
                }
            }
            return result;
        }
        #endregion

        #region instantiate and serialized fields
        /// <summary>Clones the hierarchy and its serialized fields, re-pointing references inside it at the clones.</summary>
        internal static GameObject Instantiate(GameObject _source, Transform _parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            int scene = _parent is not null ? _parent.owner.sceneHandle : activeScene;
            GameObject root = CloneTree(_source, map, scene);
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
            {
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            }
            root.objectName = _source.objectName + "(Clone)";

            Transform rt = root.ownTransform;
            if (_parent is null)
            {
                rt.localPos = _source.ownTransform.position;
                rt.localRot = _source.ownTransform.rotation;
            }
            else
            {
                rt.parentNode = _parent;
                _parent.children.Add(rt);
            }
            ListTree(root, composing);
            if (CanRun(root) && root.activeInHierarchy) ActivateTree(root);
            return root;
        }

        private static GameObject CloneTree(GameObject _source, Dictionary<Object, Object> _map, int _scene)
        {
            bool rect = _source.ownTransform is RectTransform;
            GameObject copy = new GameObject(_source.objectName, rect, _scene);
            copy.selfActive = _source.selfActive;
            copy.tag = _source.tag;
            Transform from = _source.ownTransform, to = copy.ownTransform;
            to.localPos = from.localPos;
            to.localRot = from.localRot;
            to.localScaling = from.localScaling;
            if (rect)
            {
                ((RectTransform)to).size = ((RectTransform)from).size;
                ((RectTransform)to).pivotPoint = ((RectTransform)from).pivotPoint;
            }
            _map[_source] = copy;
            _map[from] = to;
            foreach (Component c in _source.parts)
            {
                if (c is Transform || c.destroyed) continue;
                Component clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.owner = copy;
                copy.parts.Add(clone);
                _map[c] = clone;
            }
            foreach (Transform child in from.children)
            {
                if (child.owner.destroyed) continue;
                GameObject childCopy = CloneTree(child.owner, _map, _scene);
                childCopy.ownTransform.parentNode = to;
                to.children.Add(childCopy.ownTransform);
            }
            return copy;
        }

        private static void ListTree(GameObject _go, bool _deferred)
        {
            if (_go.sceneHandle == PrefabScene) return;
            _go.deferred = _deferred;
            if (!_go.listed)
            {
                _go.listed = true;
                objects.Add(_go);
            }
            foreach (Transform child in _go.ownTransform.children) ListTree(child.owner, _deferred);
        }

        /// <summary>
        /// Copies the public and [SerializeField] fields that hold a value, a string or an Object (one inside the
        /// clone is re-pointed at its copy); other fields keep the clone's own start value.
        /// </summary>
        private static void CopyFields(Component _from, Component _to, Dictionary<Object, Object> _map)
        {
            for (Type t = _from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // Lists, arrays and fields of [Serializable] classes keep the clone's own
                    // start value, while public [NonSerialized] fields are still copied; Unity
                    // copies the former and skips the latter.
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    object value = f.GetValue(_from);
                    if (value is Object o) f.SetValue(_to, _map.TryGetValue(o, out Object clone) ? clone : o);
                    else if (value == null || value is string || value.GetType().IsValueType) f.SetValue(_to, value);
                }
            }
        }
        #endregion

        #region reset
        private static void ResetState()
        {
            buildScenes.Clear();
            loadedScenes.Clear();
            loadedScenes[DontDestroyScene] = new LoadedScene { name = "DontDestroyOnLoad", buildIndex = -1 };
            nextSceneHandle = 2;
            int untitled = nextSceneHandle++;
            loadedScenes[untitled] = new LoadedScene { name = string.Empty, buildIndex = -1 };
            activeScene = untitled;
            pendingLoad = -1;
            composing = false;
            firstSceneLoaded = false;
            quit = false;
            objects.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            dirtyGraphics.Clear();
            touching = new Dictionary<long, Collider[]>();
            assets.Clear();
            Time.frame = 0;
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
        internal readonly int handle;

        internal Scene(int _handle) { handle = _handle; }

        public string name { get { return Host.SceneName(handle); } }
        public int buildIndex { get { return Host.SceneBuildIndex(handle); } }
        public bool IsValid() { return Host.IsSceneValid(handle); }
    }

    /// <summary>Scene loading by name or build index; a load takes effect at the end of the frame.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Host.RequestLoad(sceneName); }
        public static void LoadScene(int sceneBuildIndex) { Host.RequestLoad(sceneBuildIndex); }
        public static Scene GetActiveScene() { return new Scene(Host.activeScene); }

        /// <summary>Moves the object's root (a DontDestroyOnLoad one too) into the scene, so it goes when that scene unloads.</summary>
        public static void MoveGameObjectToScene(GameObject go, Scene scene) { Host.MoveToScene(go, scene.handle); }
    }
}
