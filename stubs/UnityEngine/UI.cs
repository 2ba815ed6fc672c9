// Stand-in for the Unity engine (not Unity): the UI components as data holders with their events;
// EngineHost drives them with pointer, typing and dragging input.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        [SerializeField] int m_SortingOrder;
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour { }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        internal bool Usable { get { return m_Interactable && isActiveAndEnabled; } }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
        /// <summary>
        /// Any pointer button fires onClick in this stub; Unity's Button ignores clicks other than
        /// the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (Usable) m_OnClick.Invoke(); }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        public ToggleGroup group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            // Setting isOn to false always takes effect in this stub; Unity keeps a grouped toggle
            // on when its group disallows switching off and no other toggle in it is on.
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (value && group != null)
                    foreach (var other in group.transform.root.GetComponentsInChildrenAll<Toggle>())
                        if (other != this && other.group == group && other.m_IsOn) other.isOn = false;
                onValueChanged.Invoke(value);
            }
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!Usable) return;
            if (m_IsOn && group != null && !group.allowSwitchOff) return;
            isOn = !m_IsOn;
        }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [SerializeField] string m_Text = "";
        public int characterLimit;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }
        /// <summary>What typing does: the new text, then the end of editing.</summary>
        internal void Type(string value) { text = value; onEndEdit.Invoke(m_Text); }
    }

    public class Dropdown : Selectable
    {
        [Serializable] public class OptionData { public string text; public OptionData() { } public OptionData(string text) { this.text = text; } }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        public DropdownEvent onValueChanged = new DropdownEvent();

        public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
        public int value
        {
            get { return m_Value; }
            set
            {
                value = Math.Max(0, Math.Min(value, m_Options.Count - 1));
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
        public void AddOptions(List<string> options)
        {
            foreach (var o in options) m_Options.Add(new OptionData(o));
        }
    }

    public class Slider : Selectable, IDragHandler
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public float minValue;
        public float maxValue = 1;
        [SerializeField] float m_Value;
        public SliderEvent onValueChanged = new SliderEvent();
        public float value
        {
            get { return m_Value; }
            set
            {
                value = Mathf.Clamp(value, minValue, maxValue);
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
        /// <summary>
        /// Each drag adds delta.x divided by the width times the range, so width 200, range 0 to 1
        /// and delta 50 give +0.25; Unity sets the value from the pointer's position along the
        /// slider and reacts only to the left button.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (!Usable) return;
            float width = ((RectTransform)transform).sizeDelta.x;
            if (width > 0) value += eventData.delta.x / width * (maxValue - minValue);
        }
    }

    /// <summary>Dragging moves the content; when let go it springs back inside the viewport.</summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal;
        public bool vertical = true;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        bool dragging;

        RectTransform View { get { return viewport != null ? viewport : (RectTransform)transform; } }
        float MaxY { get { return Math.Max(0, content.sizeDelta.y - View.sizeDelta.y); } }
        float MinX { get { return -Math.Max(0, content.sizeDelta.x - View.sizeDelta.x); } }

        public Vector2 normalizedPosition
        {
            get
            {
                var p = content.localPosition;
                return new Vector2(MinX == 0 ? 0 : p.x / MinX, MaxY == 0 ? 1 : 1 - p.y / MaxY);
            }
        }
        public void OnBeginDrag(PointerEventData eventData) { dragging = true; }
        public void OnDrag(PointerEventData eventData)
        {
            if (content == null) return;
            var p = content.localPosition;
            if (horizontal) p.x += eventData.delta.x;
            if (vertical) p.y += eventData.delta.y;
            content.localPosition = p;
            onValueChanged.Invoke(normalizedPosition);
        }
        public void OnEndDrag(PointerEventData eventData) { dragging = false; }

        /// <summary>
        /// Content outside its bounds snaps back within one LateUpdate in this stub; Unity's
        /// default elastic movement eases it back over several frames, and its inertia keeps it
        /// moving after release.
        /// </summary>
        void LateUpdate()
        {
            if (dragging || content == null) return;
            var p = content.localPosition;
            var q = new Vector3(horizontal ? Mathf.Clamp(p.x, MinX, 0) : p.x, vertical ? Mathf.Clamp(p.y, 0, MaxY) : p.y, p.z);
            if (q.x == p.x && q.y == p.y) return;
            content.localPosition = q;
            onValueChanged.Invoke(normalizedPosition);
        }
    }

    internal static class UiExtensions
    {
        internal static List<T> GetComponentsInChildrenAll<T>(this Transform t)
        {
            var list = new List<T>();
            foreach (var go in Engine.Walk(t.go, false)) list.AddRange(go.GetComponents<T>());
            return list;
        }
    }
}
