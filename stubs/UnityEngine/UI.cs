// A plain stand-in for the Unity engine: UI components, UnityEvent, pointer events and screen-rectangle helpers. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>The listeners of an event; a cloned control starts with none.</summary>
    public abstract class EventListeners
    {
        internal readonly List<Delegate> listeners = new List<Delegate>();

        public void RemoveAllListeners() { listeners.Clear(); }
    }

    public class UnityEvent : EventListeners
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }

        public void Invoke()
        {
            foreach (Delegate call in listeners.ToArray()) ((UnityAction)call)();
        }
    }

    public class UnityEvent<T0> : EventListeners
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in listeners.ToArray()) ((UnityAction<T0>)call)(arg0);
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
        [SerializeField] private float opacity = 1f;

        public float alpha { get { return opacity; } set { opacity = Mathf.Clamp01(value); } }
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
        private readonly List<UIVertex> vertices = new List<UIVertex>();

        public void Clear() { vertices.Clear(); }

        public void AddUIVertexQuad(UIVertex[] verts)
        {
            for (int i = 0; i < 4; ++i) vertices.Add(verts[i]);
        }
    }

    /// <summary>Base of drawn UI; SetVerticesDirty makes the host call OnPopulateMesh at the end of the frame.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] private Color tint = Color.white;
        [SerializeField] private Material ownMaterial;
        internal bool dirty;

        public virtual Color color
        {
            get { return tint; }
            set
            {
                if (tint == value) return;
                tint = value;
                SetVerticesDirty();
            }
        }

        public virtual Material material
        {
            get
            {
                if (ownMaterial is null) ownMaterial = new Material();
                return ownMaterial;
            }
            set { ownMaterial = value; }
        }

        public virtual void SetVerticesDirty() { Host.MarkDirty(this); }

        protected virtual void Awake() { }

        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }

        internal void HostRebuild() { OnPopulateMesh(new VertexHelper()); }

        internal override void OnHostEnabled() { SetVerticesDirty(); }
    }

    public class Image : Graphic
    {
        [field: SerializeField] public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        [SerializeField] private string content = string.Empty;

        public virtual string text { get { return content; } set { content = value ?? string.Empty; } }
    }

    /// <summary>Base of UI controls.</summary>
    public class Selectable : MonoBehaviour
    {
        [field: SerializeField] public bool interactable { get; set; } = true;
    }

    /// <summary>A button: onClick fires when it is clicked while active and interactable.</summary>
    public class Button : Selectable, IPointerClickHandler
    {
        public Events.UnityEvent onClick { get; } = new Events.UnityEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }

    /// <summary>An on/off switch: setting isOn to a new value fires onValueChanged; a click flips it.</summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        [SerializeField] private bool on;

        public Events.UnityEvent<bool> onValueChanged { get; } = new Events.UnityEvent<bool>();

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(on);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) isOn = !isOn;
        }
    }

    /// <summary>A value between 0 and maxValue: setting it clamps and fires onValueChanged when it changes.</summary>
    public class Slider : Selectable
    {
        [SerializeField] private float top = 1f;
        [SerializeField] private float current;

        public Events.UnityEvent<float> onValueChanged { get; } = new Events.UnityEvent<float>();

        public float maxValue
        {
            get { return top; }
            set
            {
                top = value;
                Set(current);
            }
        }

        public virtual float value
        {
            get { return current; }
            set { Set(value); }
        }

        private void Set(float _input)
        {
            float v = Mathf.Clamp(_input, Math.Min(0f, top), Math.Max(0f, top));
            if (current == v) return;
            current = v;
            onValueChanged.Invoke(v);
        }
    }
}
