// A plain stand-in for the Unity engine: UI components, UnityEvent, pointer events and screen-rectangle helpers. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Listeners added while a scene is composed count as the scene's persistent calls: Instantiate copies them
    /// (re-pointed at the clones) and RemoveAllListeners keeps them. Listeners added at run time are not copied.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_Persistent = new List<Delegate>();
        internal readonly List<Delegate> m_Runtime = new List<Delegate>();

        internal void AddCall(Delegate _call)
        {
            if (_call == null) return;
            if (Host.s_Composing) m_Persistent.Add(_call);
            else m_Runtime.Add(_call);
        }

        internal Delegate[] Calls()
        {
            Delegate[] calls = new Delegate[m_Persistent.Count + m_Runtime.Count];
            m_Persistent.CopyTo(calls, 0);
            m_Runtime.CopyTo(calls, m_Persistent.Count);
            return calls;
        }

        /// <summary>Removes the listeners added at run time.</summary>
        public void RemoveAllListeners() { m_Runtime.Clear(); }

        internal UnityEventBase HostClone(Dictionary<Object, Object> _map)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Delegate call in m_Persistent)
            {
                if (call.Target is Object target && _map.TryGetValue(target, out Object clone))
                {
                    copy.m_Persistent.Add(Delegate.CreateDelegate(call.GetType(), clone, call.Method));
                }
                else
                {
                    copy.m_Persistent.Add(call);
                }
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }

        public void Invoke()
        {
            foreach (Delegate call in Calls()) ((UnityAction)call)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Calls()) ((UnityAction<T0>)call)(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    /// <summary>A pointer event; position is a screen point.</summary>
    public class PointerEventData
    {
        public Vector2 position { get; set; }
    }
}

namespace UnityEngine
{
    /// <summary>A vertex of a UI mesh.</summary>
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;

        public static UIVertex simpleVert = new UIVertex { position = Vector3.zero, color = new Color32(255, 255, 255, 255) };
    }

    /// <summary>The alpha of a UI subtree.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
    }

    /// <summary>Screen-point helpers; a RectTransform's position is already a screen point.</summary>
    public static class RectTransformUtility
    {
        /// <summary>With no camera the point is taken as a screen point: returns (x, y).</summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            return cam.WorldToScreenPoint(worldPoint);
        }

        /// <summary>Whether the screen point lies in the rectangle's screen rect (position + rect).</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            if (rect == null) return false;
            Vector3 local = Quaternion.Inverse(rect.rotation) * ((Vector3)screenPoint - rect.position);
            return rect.rect.Contains(new Vector2(local.x, local.y));
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Collects the vertices a graphic builds in OnPopulateMesh.</summary>
    public class VertexHelper
    {
        private readonly List<UIVertex> m_Vertices = new List<UIVertex>();

        internal int Count { get { return m_Vertices.Count; } }

        public void Clear() { m_Vertices.Clear(); }

        public void AddUIVertexQuad(UIVertex[] verts)
        {
            for (int i = 0; i < 4; ++i) m_Vertices.Add(verts[i]);
        }
    }

    /// <summary>Base of drawn UI; SetVerticesDirty makes the host call OnPopulateMesh at the end of the frame.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;
        internal bool m_Dirty;

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color == value) return;
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual Material material
        {
            get
            {
                if (m_Material is null) m_Material = new Material();
                return m_Material;
            }
            set { m_Material = value; }
        }

        public virtual void SetVerticesDirty() { Host.MarkDirty(this); }

        protected virtual void Awake() { }

        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }

        internal void HostRebuild() { OnPopulateMesh(new VertexHelper()); }

        internal override void OnHostEnabled() { SetVerticesDirty(); }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = string.Empty;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
    }

    /// <summary>Base of UI controls.</summary>
    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        internal bool IsActive() { return isActiveAndEnabled; }

        internal bool IsInteractable() { return m_Interactable; }
    }

    /// <summary>A button: onClick fires when it is clicked while active and interactable.</summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    /// <summary>An on/off switch: setting isOn to a new value fires onValueChanged; a click flips it.</summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : Events.UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    /// <summary>A value between 0 and maxValue: setting it clamps and fires onValueChanged when it changes.</summary>
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : Events.UnityEvent<float>
        {
        }

        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                m_MaxValue = value;
                Set(m_Value);
            }
        }

        public virtual float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        private void Set(float _input)
        {
            float v = Mathf.Clamp(_input, Math.Min(0f, m_MaxValue), Math.Max(0f, m_MaxValue));
            if (m_Value == v) return;
            m_Value = v;
            m_OnValueChanged.Invoke(v);
        }
    }
}
