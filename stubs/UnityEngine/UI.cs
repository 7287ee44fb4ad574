// Stand-in for Unity's UI (UIModule and the UnityEngine.UI package): controls keep values and fire events; nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap, Overflow }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }
}

namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class UIBehaviour : MonoBehaviour
    {
        public RectTransform rectTransform => (RectTransform)transform;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        private string _text = "";
        public string text { get => _text; set => _text = value ?? ""; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        /// <summary>The width the text needs on one line, taking each character as half the font size wide.</summary>
        public float preferredWidth => _text.Length * fontSize * 0.5f;
    }

    public class Image : MaskableGraphic
    {
        public Sprite? sprite { get; set; }
    }

    public abstract class BaseMeshEffect : UIBehaviour { }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance { get; set; } = new(1f, -1f);
    }

    public class RectMask2D : UIBehaviour { }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        /// <summary>Whether the pointer is over the control; the host sets it to hover.</summary>
        public bool isPointerInside { get; set; }
        /// <summary>
        /// A CanvasGroup's interactable flag has no effect on controls here. In Unity,
        /// IsInteractable also returns false when an enclosing CanvasGroup disallows interaction,
        /// and this stub's CanvasGroup.interactable is only stored.
        /// </summary>
        public bool IsInteractable() => interactable && isActiveAndEnabled;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] private ButtonClickedEvent m_OnClick = new();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        /// <summary>What a click does: calls onClick when the button is active and interactable.</summary>
        public void Press() { if (IsInteractable()) m_OnClick.Invoke(); }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] private bool m_IsOn;
        public ToggleEvent onValueChanged = new();

        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);
        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (sendCallback) onValueChanged.Invoke(value);
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] private float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private SliderEvent m_OnValueChanged = new();

        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public float minValue { get => m_MinValue; set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { if (m_WholeNumbers == value) return; m_WholeNumbers = value; Set(m_Value); } }
        public float value { get => m_WholeNumbers ? MathF.Round(m_Value) : m_Value; set => Set(value); }
        /// <summary>How far one step of keyboard or wheel input moves the slider.</summary>
        public float stepSize => m_WholeNumbers ? 1f : (m_MaxValue - m_MinValue) * 0.1f;

        public void SetValueWithoutNotify(float input) => Set(input, false);
        /// <summary>Clamps the value into range (rounded for whole numbers) and calls onValueChanged if it changed.</summary>
        public void Set(float input, bool sendCallback = true)
        {
            float v = m_MinValue < m_MaxValue ? Math.Clamp(input, m_MinValue, m_MaxValue) : Math.Clamp(input, m_MaxValue, m_MinValue);
            if (m_WholeNumbers) v = MathF.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        public OnChangeEvent onValueChanged = new();
        public SubmitEvent onEndEdit = new();
        public Text? textComponent;
        public int characterLimit;

        public string text
        {
            get => m_Text;
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (m_Text == v) return;
                m_Text = v;
                if (textComponent != null) textComponent.text = v;
                caretPosition = Math.Min(caretPosition, v.Length);
                onValueChanged.Invoke(v);
            }
        }
        public bool isFocused { get; private set; }
        public int caretPosition { get; set; }

        public void ActivateInputField() { if (isActiveAndEnabled && interactable) isFocused = true; }
        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(m_Text);
        }
        /// <summary>
        /// The shift argument is ignored, so the caret just jumps to the end. In Unity, passing
        /// true extends the selection to the end of the text.
        /// </summary>
        public void MoveTextEnd(bool shift) => caretPosition = m_Text.Length;
    }
}
