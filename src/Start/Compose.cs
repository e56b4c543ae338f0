using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Small helpers for the scenes composed in C#: UI objects on the 1280x720 screen.
/// (_x, _y) is the object's centre in screen points (origin bottom-left), (_w, _h) its size.
/// </summary>
public static class Ui
{
    /// <summary>A UI object (RectTransform) under _parent.</summary>
    public static GameObject Node(string _name, Transform _parent, float _x, float _y, float _w, float _h)
    {
        GameObject obj = new GameObject(_name, typeof(RectTransform));
        if (_parent != null)
        {
            obj.transform.SetParent(_parent);
        }
        RectTransform rt = obj.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(_w, _h);
        rt.position = new Vector3(_x, _y, 0f);
        return obj;
    }

    /// <summary>A UI object with a Text.</summary>
    public static Text Label(string _name, Transform _parent, float _x, float _y, float _w, float _h, string _text)
    {
        Text text = Node(_name, _parent, _x, _y, _w, _h).AddComponent<Text>();
        text.text = _text;
        return text;
    }

    /// <summary>A UI object with an Image.</summary>
    public static Image Picture(string _name, Transform _parent, float _x, float _y, float _w, float _h)
    {
        return Node(_name, _parent, _x, _y, _w, _h).AddComponent<Image>();
    }

    /// <summary>A Button with a child Text "Label" showing _caption; _onClick may be null.</summary>
    public static Button Button(string _name, Transform _parent, float _x, float _y, float _w, float _h, string _caption, UnityAction _onClick)
    {
        Button button = Node(_name, _parent, _x, _y, _w, _h).AddComponent<Button>();
        Label("Label", button.transform, _x, _y, _w, _h, _caption);
        if (_onClick != null)
        {
            button.onClick.AddListener(_onClick);
        }
        return button;
    }

    /// <summary>A Toggle with a child Text "Label"; _onChanged (may be null) receives the toggle.</summary>
    public static Toggle Toggle(string _name, Transform _parent, float _x, float _y, float _w, float _h, string _caption, bool _isOn, UnityAction<Toggle> _onChanged)
    {
        Toggle toggle = Node(_name, _parent, _x, _y, _w, _h).AddComponent<Toggle>();
        Label("Label", toggle.transform, _x, _y, _w, _h, _caption);
        toggle.isOn = _isOn;
        if (_onChanged != null)
        {
            toggle.onValueChanged.AddListener((bool _on) => _onChanged(toggle));
        }
        return toggle;
    }

    /// <summary>A Slider from 0 to _max; _onChanged (may be null) receives the slider.</summary>
    public static Slider Slider(string _name, Transform _parent, float _x, float _y, float _w, float _h, float _max, float _value, UnityAction<Slider> _onChanged)
    {
        Slider slider = Node(_name, _parent, _x, _y, _w, _h).AddComponent<Slider>();
        slider.maxValue = _max;
        slider.value = _value;
        if (_onChanged != null)
        {
            slider.onValueChanged.AddListener((float _v) => _onChanged(slider));
        }
        return slider;
    }
}
