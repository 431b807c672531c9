// Engine stand-in: UnityEngine.UI controls (Selectable, Button, Slider, ScrollRect, InputField). They keep the values set on them; Button.onClick is a real UnityEvent.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Imitated UI controls that keep their settings and react to pointer calls: a click invokes a
    /// button's event, a press or drag sets a slider's value, normalized positions move scroll
    /// content, and a tap opens the keyboard whose text then fills an input field. IsInteractable
    /// here reads only the control's own flag, unlike Unity, which also honours enclosing
    /// CanvasGroups.
    /// </summary>
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        public virtual bool IsInteractable() { return m_Interactable; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        // A click on an active, interactable button invokes onClick.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button clicks here, unlike Unity's Button, which ignores clicks that are
            // not made with the left button.
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    // A value changed by code or by the finger (pressed or dragged along its rect, left to right) calls onValueChanged.
    public class Slider : Selectable, IPointerDownHandler, IDragHandler
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue = 0f;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] protected float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
        public virtual float value { get { return m_Value; } set { Set(value); } }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (v == m_Value) return;
            m_Value = v;
            m_OnValueChanged.Invoke(v);
        }

        public void OnPointerDown(PointerEventData eventData) { UpdateDrag(eventData); }
        public void OnDrag(PointerEventData eventData) { UpdateDrag(eventData); }

        void UpdateDrag(PointerEventData eventData)
        {
            RectTransform rt = transform as RectTransform;
            if (!IsActive() || !IsInteractable() || rt == null) return;
            Vector3[] c = new Vector3[4];
            rt.GetWorldCorners(c);
            float width = c[2].x - c[0].x;
            // The press position maps straight onto the rect's world width, without the event
            // camera or the slider's direction setting, both of which Unity's Slider uses.
            if (width > 0f) value = Mathf.Lerp(m_MinValue, m_MaxValue, (eventData.position.x - c[0].x) / width);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        /// <summary>
        /// Nothing in this stub invokes this event, unlike Unity's ScrollRect, which invokes it
        /// when the content's position changes.
        /// </summary>
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        Vector2 m_Velocity;
        Vector2 m_NormalizedPosition;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public Vector2 normalizedPosition { get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); } set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; } }
        public float horizontalNormalizedPosition { get { return GetNormalizedPosition(0); } set { SetNormalizedPosition(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalizedPosition(1); } set { SetNormalizedPosition(value, 1); } }

        // The content's and the view's extent on an axis, in world space (the UI is neither rotated nor scaled here).
        bool Bounds(int axis, out float contentMin, out float contentSize, out float viewMin, out float viewSize)
        {
            RectTransform view = m_Viewport != null ? m_Viewport : transform as RectTransform;
            contentMin = contentSize = viewMin = viewSize = 0f;
            if (m_Content == null || view == null) return false;
            Vector3[] c = new Vector3[4], v = new Vector3[4];
            m_Content.GetWorldCorners(c);
            view.GetWorldCorners(v);
            contentMin = c[0][axis]; contentSize = c[2][axis] - c[0][axis];
            viewMin = v[0][axis]; viewSize = v[2][axis] - v[0][axis];
            return true;
        }

        // As the engine does: 0 when the content's start is at the view's start, 1 when its end is at the view's end.
        float GetNormalizedPosition(int axis)
        {
            float contentMin, contentSize, viewMin, viewSize;
            if (!Bounds(axis, out contentMin, out contentSize, out viewMin, out viewSize)) return m_NormalizedPosition[axis];
            if (Mathf.Approximately(contentSize, viewSize)) return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        // Moves the content so that the position reads the value given.
        void SetNormalizedPosition(float value, int axis)
        {
            m_NormalizedPosition[axis] = value;
            float contentMin, contentSize, viewMin, viewSize;
            if (!Bounds(axis, out contentMin, out contentSize, out viewMin, out viewSize)) return;
            float delta = viewMin - value * (contentSize - viewSize) - contentMin;
            Vector3 p = m_Content.localPosition;
            p[axis] += delta;
            m_Content.localPosition = p;
        }

        public virtual void StopMovement() { m_Velocity = Vector2.zero; }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        bool m_WasCanceled;
        TouchScreenKeyboard m_Keyboard;

        // A positive character limit cuts longer text, as typing could not pass it.
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? string.Empty;
                if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
                if (v == m_Text) return;
                m_Text = v;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); text = m_Text; } }
        public bool wasCanceled { get { return m_WasCanceled; } }

        // Focusing the field opens the on-screen keyboard, as on a phone; a tap on the field focuses it.
        public void ActivateInputField()
        {
            m_WasCanceled = false;
            m_Keyboard = TouchScreenKeyboard.Open(m_Text, TouchScreenKeyboardType.Default, false, false);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) ActivateInputField();
        }

        // What is typed on the keyboard goes into the field; when the keyboard is done the edit ends.
        void LateUpdate()
        {
            if (m_Keyboard == null) return;
            text = m_Keyboard.text;
            if (!m_Keyboard.done) return;
            m_WasCanceled = m_Keyboard.wasCanceled;
            m_Keyboard = null;
            m_OnEndEdit.Invoke(m_Text);
        }
    }
}
