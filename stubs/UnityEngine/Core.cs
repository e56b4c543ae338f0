// A plain stand-in for the Unity engine: objects, game objects, components, transforms, coroutines, time and logging.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    #region Object
    /// <summary>Base of every object of the stand-in. A destroyed object compares equal to null.</summary>
    public class Object
    {
        private static int nextId = 1;
        internal readonly int id = nextId++;
        internal string objectName = string.Empty;
        internal bool destroyed;

        public string name
        {
            get { return ReadName(); }
            set { WriteName(value); }
        }

        internal virtual string ReadName() { return objectName; }
        internal virtual void WriteName(string _value) { objectName = _value ?? string.Empty; }

        internal static bool IsNull(Object _o) { return _o is null || _o.destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            return other == null && destroyed;
        }

        public override int GetHashCode() { return id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>Destroys the object at the end of the frame (OnDisable, then OnDestroy).</summary>
        public static void Destroy(Object obj) { Host.Destroy(obj); }
        public static void DontDestroyOnLoad(Object target) { Host.DontDestroyOnLoad(target); }

        /// <summary>Clones the object's hierarchy into the active scene (see Host.Instantiate).</summary>
        public static GameObject Instantiate(GameObject original) { return Host.Instantiate(original, null); }

        /// <summary>Clones the object's hierarchy under parent, keeping its local position.</summary>
        public static GameObject Instantiate(GameObject original, Transform parent) { return Host.Instantiate(original, parent); }
    }
    #endregion

    #region GameObject
    /// <summary>A named node of a scene with a transform and components.</summary>
    public sealed class GameObject : Object
    {
        internal Transform ownTransform;
        internal readonly List<Component> parts = new List<Component>();
        internal bool selfActive = true;
        internal int sceneHandle;
        internal bool deferred;
        internal bool listed;
        private string tagName = "Untagged";

        public GameObject(string name)
        {
            Init(name, false);
            Host.RegisterNew(this);
        }

        /// <summary>A UI object when the types name RectTransform (the only type the game passes here).</summary>
        public GameObject(string name, params Type[] components)
        {
            Init(name, Array.IndexOf(components, typeof(RectTransform)) >= 0);
            Host.RegisterNew(this);
        }

        /// <summary>An object outside the scene list (prefabs and clones before they are placed).</summary>
        internal GameObject(string _name, bool _rect, int _scene)
        {
            Init(_name, _rect);
            sceneHandle = _scene;
        }

        private void Init(string _name, bool _rect)
        {
            objectName = _name ?? string.Empty;
            Transform t = _rect ? new RectTransform() : new Transform();
            t.owner = this;
            ownTransform = t;
            parts.Add(t);
        }

        public Transform transform { get { return ownTransform; } }
        public bool activeSelf { get { return selfActive; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = ownTransform; t is not null; t = t.parentNode)
                {
                    if (!t.owner.selfActive) return false;
                }
                return true;
            }
        }

        public string tag { get { return tagName; } set { tagName = value ?? "Untagged"; } }
        public Scene scene { get { return new Scene(sceneHandle); } }

        public void SetActive(bool value) { Host.SetActive(this, value); }

        public T GetComponent<T>()
        {
            foreach (Component c in parts)
            {
                if (!c.destroyed && c is T t) return t;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in parts)
            {
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        /// <summary>Self first, then children depth-first; inactive objects only when includeInactive.</summary>
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return default(T);
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in ownTransform.children.ToArray())
            {
                found = child.owner.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component { return (T)Host.AddComponent(this, typeof(T)); }

        /// <summary>Calls the method of that name on every script of this active object; an error when none has it.</summary>
        public void SendMessage(string methodName) { Host.SendMessage(this, methodName); }

        /// <summary>The first active object of that name, or of that path ("A/B", "/Root/A").</summary>
        public static GameObject Find(string name) { return Host.Find(name); }
    }
    #endregion

    #region Component
    /// <summary>A part attached to a game object.</summary>
    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner is null ? null : owner.ownTransform; } }

        internal override string ReadName() { return owner is null ? objectName : owner.objectName; }

        internal override void WriteName(string _value)
        {
            if (owner is null) objectName = _value ?? string.Empty;
            else owner.objectName = _value ?? string.Empty;
        }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }

        /// <summary>Called by the host when this component becomes enabled on an active object.</summary>
        internal virtual void OnHostEnabled() { }

        /// <summary>Called by the host once a frame while this component is enabled on an active object.</summary>
        internal virtual void OnHostTick(float _deltaTime) { }
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        [SerializeField] internal bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set { Host.SetEnabled(this, value); }
        }

        public bool isActiveAndEnabled { get { return isEnabled && owner is not null && owner.activeInHierarchy; } }
    }

    /// <summary>
    /// Base of game scripts. The host finds Awake, OnEnable, Start, FixedUpdate, Update, OnDisable, OnDestroy and
    /// OnTriggerEnter by name (private and overriding ones too) and calls them.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool onEnableSent;
        internal bool started;

        /// <summary>Runs the routine to its first yield now, then a step a frame; it ends with its object.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
    }

    /// <summary>A data object that lives outside scenes.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        internal static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Host.CallMessage(so, "Awake");
            Host.CallMessage(so, "OnEnable");
            return so;
        }
    }
    #endregion

    #region Transform
    /// <summary>Position, rotation, scale and hierarchy of a game object. Scale does not affect child positions here.</summary>
    public class Transform : Component
    {
        internal Transform parentNode;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos = Vector3.zero;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScaling = Vector3.one;

        internal Transform()
        {
        }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Vector3 localScale { get { return localScaling; } set { localScaling = value; } }

        public Vector3 position
        {
            get { return parentNode is null ? localPos : parentNode.position + parentNode.rotation * localPos; }
            set { localPos = parentNode is null ? value : Quaternion.Inverse(parentNode.rotation) * (value - parentNode.position); }
        }

        public Quaternion rotation
        {
            get { return parentNode is null ? localRot : parentNode.rotation * localRot; }
            set { localRot = parentNode is null ? value : Quaternion.Inverse(parentNode.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        public Transform parent { get { return parentNode; } set { SetParent(value, true); } }

        internal Transform Root()
        {
            Transform t = this;
            while (t.parentNode is not null) t = t.parentNode;
            return t;
        }

        public int childCount { get { return children.Count; } }

        public void SetParent(Transform parent) { Host.Reparent(this, parent, true); }
        public void SetParent(Transform parent, bool worldPositionStays) { Host.Reparent(this, parent, worldPositionStays); }
        public Transform GetChild(int index) { return children[index]; }

        /// <summary>Finds a child by name or path ("A/B"), inactive children included.</summary>
        public Transform Find(string n)
        {
            if (n == null) return null;
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (!child.owner.destroyed && child.owner.objectName == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next is null) return null;
                current = next;
            }
            return current;
        }

        /// <summary>Moves this transform to the end of its parent's children.</summary>
        public void SetAsLastSibling()
        {
            if (parentNode is null) return;
            parentNode.children.RemoveAll(t => ReferenceEquals(t, this));
            parentNode.children.Add(this);
        }

        /// <summary>Moves by the offset in this transform's own axes.</summary>
        public void Translate(float x, float y, float z) { position += rotation * new Vector3(x, y, z); }

        public Matrix4x4 worldToLocalMatrix
        {
            get
            {
                Quaternion inverse = Quaternion.Inverse(rotation);
                return new Matrix4x4 { turn = inverse, shift = inverse * -position };
            }
        }
    }

    /// <summary>A UI transform; its position is in screen space (origin bottom-left).</summary>
    public sealed class RectTransform : Transform
    {
        internal Vector2 size = new Vector2(100f, 100f);
        internal Vector2 pivotPoint = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        public Vector2 sizeDelta { get { return size; } set { size = value; } }
        public Vector2 pivot { get { return pivotPoint; } set { pivotPoint = value; } }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPos.x, localPos.y); }
            set { localPos = new Vector3(value.x, value.y, localPos.z); }
        }

        public Rect rect { get { return new Rect(-pivotPoint.x * size.x, -pivotPoint.y * size.y, size.x, size.y); } }

        /// <summary>Corners in world (screen) space: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            Vector3 p = position;
            Quaternion q = rotation;
            fourCornersArray[0] = p + q * new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = p + q * new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = p + q * new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = p + q * new Vector3(r.xMax, r.yMin, 0f);
        }
    }
    #endregion

    #region Coroutines
    /// <summary>A running coroutine; it ends with its object.</summary>
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour starter;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int lastStepFrame = -1;

        internal Coroutine(MonoBehaviour _owner, IEnumerator _routine)
        {
            starter = _owner;
            stack.Push(_routine);
        }
    }

    /// <summary>A yield value that keeps the coroutine waiting while the predicate holds.</summary>
    public sealed class WaitWhile : IEnumerator
    {
        private readonly Func<bool> condition;
        public WaitWhile(Func<bool> predicate) { condition = predicate; }
        public object Current { get { return null; } }
        public bool MoveNext() { return condition(); }
        public void Reset() { }
    }

    #endregion

    #region Time
    /// <summary>Game time: every frame is 1/60 s, so runs repeat exactly.</summary>
    public static class Time
    {
        internal const float Step = 1f / 60f;
        internal static int frame;

        public static float deltaTime { get { return Step; } }
        public static float time { get { return (float)(frame * (double)Step); } }
    }
    #endregion

    #region Debug
    /// <summary>Log goes to standard output, errors and exceptions to standard error.</summary>
    public static class Debug
    {
        private static string Text(object _message) { return _message == null ? "Null" : _message.ToString(); }

        public static void Log(object message) { Console.Out.WriteLine(Text(message)); }
        public static void LogError(object message) { Console.Error.WriteLine(Text(message)); }
        public static void LogException(Exception exception) { Console.Error.WriteLine(exception.ToString()); }
    }
    #endregion
}
