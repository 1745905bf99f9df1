// Stand-in for UnityEngine.UI (Graphic, Image, Text, Selectable, Button, Scrollbar, ScrollRect):
// the widgets keep their state and raise their events; nothing is drawn or laid out.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public Material material;

        // A UI object always has a RectTransform: a plain Transform is turned into one.
        public RectTransform rectTransform
        {
            get { return transform as RectTransform ?? (RectTransform)gameObject.AddComponent(typeof(RectTransform)); }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        float _fillAmount = 1f;

        public Sprite sprite;

        public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
    }

    public class Text : MaskableGraphic
    {
        string _text = string.Empty;

        public string text { get { return _text; } set { _text = value ?? string.Empty; } }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        float _value, _size = 0.2f;

        public ScrollEvent onValueChanged = new ScrollEvent();

        public float size { get { return _size; } set { _size = Mathf.Clamp01(value); } }

        // Setting a new value tells the listeners, as dragging the handle does.
        public float value
        {
            get { return _value; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == _value) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;
        public Vector2 velocity;

        // 0..1 along the content: left/bottom edge to right/top edge in view.
        public float horizontalNormalizedPosition { get; set; }
    }
}
