// A plain stand-in for the Unity engine: objects, game objects, components, transforms, coroutines, time and logging.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    #region Object
    /// <summary>Base of every engine object. A destroyed object compares equal to null.</summary>
    public class Object
    {
        private static int s_NextInstanceId = 1;
        private int m_InstanceId = s_NextInstanceId++;
        internal string m_Name = string.Empty;
        internal bool m_Destroyed;

        public string name
        {
            get { return GetNameInternal(); }
            set { SetNameInternal(value); }
        }

        internal virtual string GetNameInternal() { return m_Name; }
        internal virtual void SetNameInternal(string _value) { m_Name = _value ?? string.Empty; }

        internal int InstanceId { get { return m_InstanceId; } }

        internal Object CloneRaw()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_InstanceId = s_NextInstanceId++;
            copy.m_Destroyed = false;
            return copy;
        }

        internal static bool IsNull(Object _o) { return _o is null || _o.m_Destroyed; }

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
            return other == null && m_Destroyed;
        }

        public override int GetHashCode() { return m_InstanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>Destroys the object at the end of the frame (OnDisable, then OnDestroy).</summary>
        public static void Destroy(Object obj) { Host.Destroy(obj); }
        public static void DontDestroyOnLoad(Object target) { Host.DontDestroyOnLoad(target); }

        /// <summary>Clones the object's hierarchy into the active scene (see Host.Instantiate).</summary>
        public static T Instantiate<T>(T original) where T : Object { return (T)Host.Instantiate(original, null); }

        /// <summary>Clones the object's hierarchy under parent, keeping its local position.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Host.Instantiate(original, parent); }
    }
    #endregion

    #region GameObject
    /// <summary>A named node of a scene with a transform and components.</summary>
    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal int m_Scene;
        internal bool m_Deferred;
        internal bool m_Listed;
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            Init(name, false);
            Host.RegisterNew(this);
        }

        public GameObject(string name, params Type[] components)
        {
            Init(name, components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0);
            Host.RegisterNew(this);
            if (components == null) return;
            foreach (Type type in components)
            {
                if (type != typeof(Transform) && type != typeof(RectTransform)) AddComponent(type);
            }
        }

        /// <summary>An object outside the scene list (prefabs and clones before they are placed).</summary>
        internal GameObject(string _name, bool _rect, int _scene)
        {
            Init(_name, _rect);
            m_Scene = _scene;
        }

        private void Init(string _name, bool _rect)
        {
            m_Name = _name ?? string.Empty;
            Transform t = _rect ? new RectTransform() : new Transform();
            t.m_GameObject = this;
            m_Transform = t;
            m_Components.Add(t);
        }

        public Transform transform { get { return m_Transform; } }
        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t is not null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                }
                return true;
            }
        }

        public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
        public Scene scene { get { return new Scene(m_Scene); } }

        public void SetActive(bool value) { Host.SetActive(this, value); }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && c is T t) return t;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        /// <summary>Self first, then children depth-first; inactive objects only when includeInactive.</summary>
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return default(T);
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                found = child.m_GameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component { return (T)Host.AddComponent(this, typeof(T)); }
        public Component AddComponent(Type componentType) { return Host.AddComponent(this, componentType); }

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
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject is null ? null : m_GameObject.m_Transform; } }

        internal override string GetNameInternal() { return m_GameObject is null ? m_Name : m_GameObject.m_Name; }

        internal override void SetNameInternal(string _value)
        {
            if (m_GameObject is null) m_Name = _value ?? string.Empty;
            else m_GameObject.m_Name = _value ?? string.Empty;
        }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }

        /// <summary>Called by the host when this component becomes enabled on an active object.</summary>
        internal virtual void OnHostEnabled() { }

        /// <summary>Called by the host once a frame while this component is enabled on an active object.</summary>
        internal virtual void OnHostTick(float _deltaTime) { }
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { Host.SetEnabled(this, value); }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject is not null && m_GameObject.activeInHierarchy; } }
    }

    /// <summary>
    /// Base of game scripts. The host finds Awake, OnEnable, Start, FixedUpdate, Update, OnDisable, OnDestroy and
    /// OnTriggerEnter by name (private and overriding ones too) and calls them.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_EnableCalled;
        internal bool m_Started;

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
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        internal Transform()
        {
        }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 position
        {
            get { return m_Parent is null ? m_LocalPosition : m_Parent.position + m_Parent.rotation * m_LocalPosition; }
            set { m_LocalPosition = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position); }
        }

        public Quaternion rotation
        {
            get { return m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }

        internal Transform Root()
        {
            Transform t = this;
            while (t.m_Parent is not null) t = t.m_Parent;
            return t;
        }

        public int childCount { get { return m_Children.Count; } }

        public void SetParent(Transform parent) { Host.Reparent(this, parent, true); }
        public void SetParent(Transform parent, bool worldPositionStays) { Host.Reparent(this, parent, worldPositionStays); }
        public Transform GetChild(int index) { return m_Children[index]; }

        /// <summary>Finds a child by name or path ("A/B"), inactive children included.</summary>
        public Transform Find(string n)
        {
            if (n == null) return null;
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform child in current.m_Children)
                {
                    if (!child.m_GameObject.m_Destroyed && child.m_GameObject.m_Name == part)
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
            if (m_Parent is null) return;
            m_Parent.m_Children.RemoveAll(t => ReferenceEquals(t, this));
            m_Parent.m_Children.Add(this);
        }

        /// <summary>Moves by the offset in this transform's own axes.</summary>
        public void Translate(Vector3 translation) { position += rotation * translation; }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

        public Matrix4x4 worldToLocalMatrix
        {
            get
            {
                Quaternion inverse = Quaternion.Inverse(rotation);
                return Matrix4x4.TRS(inverse * -position, inverse, Vector3.one);
            }
        }
    }

    /// <summary>A UI transform; its position is in screen space (origin bottom-left).</summary>
    public sealed class RectTransform : Transform
    {
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(m_LocalPosition.x, m_LocalPosition.y); }
            set { m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z); }
        }

        public Rect rect { get { return new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y); } }

        /// <summary>Corners in world (screen) space: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }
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
        internal readonly MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal int m_LastFrame = -1;

        internal Coroutine(MonoBehaviour _owner, IEnumerator _routine)
        {
            m_Owner = _owner;
            m_Stack.Push(_routine);
        }
    }

    /// <summary>A yield value that keeps the coroutine waiting while the predicate holds.</summary>
    public sealed class WaitWhile : IEnumerator
    {
        private readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public object Current { get { return null; } }
        public bool MoveNext() { return m_Predicate(); }
        public void Reset() { }
    }

    #endregion

    #region Time
    /// <summary>Game time: every frame is 1/60 s, so runs repeat exactly.</summary>
    public static class Time
    {
        internal const float Step = 1f / 60f;
        internal static int s_FrameCount;

        public static float deltaTime { get { return Step; } }
        public static float time { get { return (float)(s_FrameCount * (double)Step); } }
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
