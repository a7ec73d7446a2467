// Stand-in for TextMesh Pro's TMP_InputField: holds its text and settings and raises its events when the text is set or editing ends; Type() stands in for the keyboard (the input stand-in's `type` command).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum CharacterValidation { None, Digit, Integer, Decimal, Alphanumeric, Name, Regex, EmailAddress, CustomValidator }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] protected string m_Text = "";
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private ContentType m_ContentType;
        [SerializeField] private CharacterValidation m_CharacterValidation;
        [SerializeField] private LineType m_LineType;
        [SerializeField] private bool m_ReadOnly;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] private SelectionEvent m_OnSelect = new SelectionEvent();
        [SerializeField] private SelectionEvent m_OnDeselect = new SelectionEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        private bool m_Focused;

        public TMP_Text textComponent { get => m_TextComponent; set => m_TextComponent = value; }
        public Graphic placeholder { get => m_Placeholder; set => m_Placeholder = value; }
        public int characterLimit { get => m_CharacterLimit; set { m_CharacterLimit = Math.Max(0, value); text = m_Text; } }
        /// <summary>
        /// Only the value is stored here, while TMP also sets the line type and character
        /// validation that match the new content type.
        /// </summary>
        public ContentType contentType { get => m_ContentType; set => m_ContentType = value; }
        public CharacterValidation characterValidation { get => m_CharacterValidation; set => m_CharacterValidation = value; }
        public LineType lineType { get => m_LineType; set => m_LineType = value; }
        public bool readOnly { get => m_ReadOnly; set => m_ReadOnly = value; }
        public bool multiLine => m_LineType != LineType.SingleLine;
        public bool isFocused => m_Focused;
        public OnValidateInput onValidateInput { get; set; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit ??= new SubmitEvent(); set => m_OnEndEdit = value; }
        public SubmitEvent onSubmit { get => m_OnSubmit ??= new SubmitEvent(); set => m_OnSubmit = value; }
        public SelectionEvent onSelect { get => m_OnSelect ??= new SelectionEvent(); set => m_OnSelect = value; }
        public SelectionEvent onDeselect { get => m_OnDeselect ??= new SelectionEvent(); set => m_OnDeselect = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged ??= new OnChangeEvent(); set => m_OnValueChanged = value; }

        public string text { get => m_Text; set => SetText(value, true); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);

        // Cut to the character limit; the shown text and onValueChanged follow, as in TMP.
        protected void SetText(string value, bool sendCallback)
        {
            value ??= "";
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            if (m_Text == value) return;
            m_Text = value;
            if (m_TextComponent != null) m_TextComponent.text = value;
            if (m_Placeholder != null) m_Placeholder.enabled = value.Length == 0;
            if (sendCallback) onValueChanged.Invoke(value);
        }

        public void ActivateInputField() { m_Focused = true; onSelect.Invoke(m_Text); }

        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!m_Focused) return;
            m_Focused = false;
            onEndEdit.Invoke(m_Text);
            onDeselect.Invoke(m_Text);
        }

        /// <summary>
        /// The keyboard of the input stand-in (`type`): replaces the text key by key (onValidateInput
        /// may drop a key, the character limit cuts), then ends the edit.
        /// </summary>
        public void Type(string input)
        {
            ActivateInputField();
            SetText("", true);
            foreach (char key in input)
            {
                // Only onValidateInput filters keys here, and readOnly does not stop typing. TMP
                // falls back to its characterValidation when no onValidateInput is set, and
                // ignores typing into a read-only field.
                char c = onValidateInput != null ? onValidateInput(m_Text, m_Text.Length, key) : key;
                if (c != '\0') SetText(m_Text + c, true);
            }
            DeactivateInputField();
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            if (IsInteractable()) ActivateInputField();
        }

        protected override void OnDisable()
        {
            m_Focused = false;
            base.OnDisable();
        }
    }
}
