// Stand-in for Unity UI's controls (UnityEngine.UI.Selectable, Button, Toggle, ToggleGroup, Slider, Scrollbar, InputField, Dropdown).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unity's Selectable also runs color, sprite or animation transitions and keyboard or gamepad
    /// navigation; this stub has none of them, so interactable and selection change no visuals and
    /// arrow keys move nothing.
    /// </summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }

        /// <summary>Interactable itself and allowed by every CanvasGroup above it.</summary>
        public virtual bool IsInteractable() { return m_Interactable && CanvasGroup.Allows(transform, true); }

        public virtual void Select()
        {
            EventSystem es = EventSystem.current;
            if (es == null || es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }

        /// <summary>
        /// Unity reacts only to the left button here; this stub selects on any button.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (IsInteractable()) Select();
        }

        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }

        /// <summary>As the editor wires a new control: the Graphic on its own object is its target graphic.</summary>
        protected virtual void Awake() { if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>(); }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick ?? (m_OnClick = new ButtonClickedEvent()); } set { m_OnClick = value; } }

        /// <summary>
        /// Unity clicks only on the left button and also fires onClick on a submit event; this stub
        /// fires for any button and never on submit.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public enum ToggleTransition { None = 0, Fade = 1 }
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        public ToggleTransition toggleTransition = ToggleTransition.Fade;
        /// <summary>The checkmark: shown (alpha 1) when on, hidden (alpha 0) when off.</summary>
        public Graphic graphic;
        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get { return m_Group; }
            set { if (m_Group != null) m_Group.UnregisterToggle(this); m_Group = value; if (m_Group != null && IsActive()) m_Group.RegisterToggle(this); }
        }

        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
            }
            PlayEffect();
            if (sendCallback) (onValueChanged ?? (onValueChanged = new ToggleEvent())).Invoke(m_IsOn);
        }

        private void PlayEffect()
        {
            // Unity fades the checkmark over a short time when toggleTransition is Fade; this stub
            // ignores toggleTransition and always switches the alpha at once.
            if (graphic != null) graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, 0f, true);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        private void OnEnable() { if (m_Group != null) m_Group.RegisterToggle(this); PlayEffect(); }
        private void OnDisable() { if (m_Group != null) m_Group.UnregisterToggle(this); }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        private List<Toggle> mToggles = new List<Toggle>();

        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

        public void RegisterToggle(Toggle toggle) { if (!mToggles.Contains(toggle)) mToggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) { mToggles.Remove(toggle); }

        /// <summary>
        /// Unity throws an ArgumentException when the toggle is not registered in the group; this
        /// stub switches off every other toggle regardless.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in mToggles.ToArray()) if (t != toggle) t.isOn = false;
        }

        public bool AnyTogglesOn() { return mToggles.Exists(t => t.isOn); }
        public IEnumerable<Toggle> ActiveToggles() { return mToggles.FindAll(t => t.isOn); }
        public void SetAllTogglesOff() { bool keep = m_AllowSwitchOff; m_AllowSwitchOff = true; foreach (Toggle t in mToggles.ToArray()) t.isOn = false; m_AllowSwitchOff = keep; }
    }

    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private RectTransform m_FillRect;
        [SerializeField] private RectTransform m_HandleRect;
        [SerializeField] private Direction m_Direction = Direction.LeftToRight;
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public RectTransform fillRect { get { return m_FillRect; } set { m_FillRect = value; UpdateVisuals(); } }
        public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; UpdateVisuals(); } }
        public Direction direction { get { return m_Direction; } set { m_Direction = value; UpdateVisuals(); } }
        public float minValue { get { return m_MinValue; } set { if (m_MinValue != value) { m_MinValue = value; Set(m_Value, true); UpdateVisuals(); } } }
        public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue != value) { m_MaxValue = value; Set(m_Value, true); UpdateVisuals(); } } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { if (m_WholeNumbers != value) { m_WholeNumbers = value; Set(m_Value, true); UpdateVisuals(); } } }
        public SliderEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new SliderEvent()); } set { m_OnValueChanged = value; } }

        public virtual float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value, true); } }

        public float normalizedValue
        {
            get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); }
            set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        }

        private int Axis { get { return m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? 0 : 1; } }
        private bool Reversed { get { return m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom; } }

        protected virtual void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            UpdateVisuals();
            if (sendCallback) onValueChanged.Invoke(v);
        }

        private void UpdateVisuals()
        {
            float n = normalizedValue;
            int a = Axis;
            // Unity sets fillAmount instead of anchors when the fill rect holds a Filled Image;
            // this stub always stretches anchors.
            if (m_FillRect != null)
            {
                Vector2 min = Vector2.zero, max = Vector2.one;
                if (Reversed) min[a] = 1f - n; else max[a] = n;
                m_FillRect.anchorMin = min; m_FillRect.anchorMax = max;
            }
            if (m_HandleRect != null)
            {
                Vector2 min = Vector2.zero, max = Vector2.one;
                min[a] = max[a] = Reversed ? 1f - n : n;
                m_HandleRect.anchorMin = min; m_HandleRect.anchorMax = max;
            }
        }

        /// <summary>
        /// Unity keeps the offset between the pointer and the handle when a press lands on the
        /// handle, so the handle does not jump; here the value always snaps to the pointer's
        /// position, and there is no keyboard stepping.
        /// </summary>
        private void UpdateDrag(PointerEventData eventData)
        {
            RectTransform area = m_HandleRect != null && m_HandleRect.parent is RectTransform ? (RectTransform)m_HandleRect.parent
                : m_FillRect != null && m_FillRect.parent is RectTransform ? (RectTransform)m_FillRect.parent : rectTransformOf(this);
            Rect r = PointerInput.ScreenRect(area);
            float size = r.size[Axis];
            if (size <= 0f) return;
            float n = Mathf.Clamp01((eventData.position[Axis] - r.min[Axis]) / size);
            normalizedValue = Reversed ? 1f - n : n;
        }

        private static RectTransform rectTransformOf(Component c) { return c.transform as RectTransform; }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            if (IsActive() && IsInteractable()) UpdateDrag(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData) { if (IsActive() && IsInteractable()) UpdateDrag(eventData); }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { eventData.useDragThreshold = false; }
        private void OnEnable() { Set(m_Value, false); UpdateVisuals(); }
    }

    /// <summary>
    /// Unity's Scrollbar also moves a handle rect, supports numberOfSteps and steps on clicks in
    /// the track; this stub has none of these, so only value and onValueChanged change.
    /// </summary>
    public class Scrollbar : Selectable, IDragHandler
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] private Direction m_Direction = Direction.LeftToRight;
        [SerializeField] private float m_Value;
        [SerializeField] private float m_Size = 0.2f;
        [SerializeField] private ScrollEvent m_OnValueChanged = new ScrollEvent();

        public Direction direction { get { return m_Direction; } set { m_Direction = value; } }
        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
        public ScrollEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new ScrollEvent()); } set { m_OnValueChanged = value; } }

        public float value
        {
            get { return m_Value; }
            set { float v = Mathf.Clamp01(value); if (m_Value == v) return; m_Value = v; onValueChanged.Invoke(v); }
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            Rect r = PointerInput.ScreenRect(transform as RectTransform);
            int a = m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? 0 : 1;
            float free = r.size[a] * (1f - m_Size);
            if (free <= 0f) return;
            float n = Mathf.Clamp01((eventData.position[a] - r.min[a] - r.size[a] * m_Size * 0.5f) / free);
            value = m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom ? 1f - n : n;
        }
    }

    /// <summary>
    /// Unity edits the text from the keyboard with a caret and selection; this stub handles no
    /// keystrokes, so the text changes only through the text property.
    /// </summary>
    public class InputField : Selectable, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] private ContentType m_ContentType = ContentType.Standard;
        [SerializeField] private LineType m_LineType = LineType.SingleLine;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private bool m_ReadOnly;
        [SerializeField] protected string m_Text = "";
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        private bool mFocused;

        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; UpdateLabel(); } }
        /// <summary>
        /// Unity's setter also forces single-line input for restricted types such as IntegerNumber
        /// or Pin; this stub only stores the value.
        /// </summary>
        public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; } }
        public LineType lineType { get { return m_LineType; } set { m_LineType = value; } }
        public bool multiLine { get { return m_LineType != LineType.SingleLine; } }
        public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); } }
        public bool readOnly { get { return m_ReadOnly; } set { m_ReadOnly = value; } }
        public bool isFocused { get { return mFocused; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit ?? (m_OnEndEdit = new SubmitEvent()); } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new OnChangeEvent()); } set { m_OnValueChanged = value; } }

        public string text
        {
            get { return m_Text ?? ""; }
            set
            {
                string v = Validate(value ?? "");
                if (v == m_Text) return;
                m_Text = v;
                UpdateLabel();
                onValueChanged.Invoke(m_Text);
            }
        }

        /// <summary>Keeps the characters the content type accepts, within the character limit.</summary>
        private string Validate(string s)
        {
            if (!multiLine) s = s.Replace("\n", "").Replace("\r", "");
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (char c in s)
            {
                bool ok;
                switch (m_ContentType)
                {
                    case ContentType.IntegerNumber: ok = char.IsDigit(c) || (c == '-' && sb.Length == 0); break;
                    case ContentType.DecimalNumber: ok = char.IsDigit(c) || (c == '-' && sb.Length == 0) || (c == '.' && sb.ToString().IndexOf('.') < 0); break;
                    case ContentType.Pin: ok = char.IsDigit(c); break;
                    case ContentType.Alphanumeric: ok = char.IsLetterOrDigit(c); break;
                    // Unity also validates Name and EmailAddress content; this stub lets every
                    // character through for them.
                    default: ok = true; break;
                }
                if (ok) sb.Append(c);
                if (m_CharacterLimit > 0 && sb.Length >= m_CharacterLimit) break;
            }
            return sb.ToString();
        }

        private void UpdateLabel()
        {
            bool secret = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin;
            if (m_TextComponent != null) m_TextComponent.text = secret ? new string('*', text.Length) : text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }

        /// <summary>
        /// Unity activates the field on the next update and opens the touch keyboard where
        /// available; this stub focuses at once.
        /// </summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable() || m_ReadOnly) return;
            mFocused = true;
        }

        public void DeactivateInputField()
        {
            if (!mFocused) return;
            mFocused = false;
            onEndEdit.Invoke(text);
        }

        public virtual void OnPointerClick(PointerEventData eventData) { ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); }
        private void OnEnable() { UpdateLabel(); }
        private void OnDisable() { DeactivateInputField(); }
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            [SerializeField] private Sprite m_Image;

            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public OptionData(Sprite image) { m_Image = image; }
            public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }

            public string text { get { return m_Text; } set { m_Text = value; } }
            public Sprite image { get { return m_Image; } set { m_Image = value; } }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private Text m_CaptionText;
        [SerializeField] private Image m_CaptionImage;
        [SerializeField] private int m_Value;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
        public Image captionImage { get { return m_CaptionImage; } set { m_CaptionImage = value; RefreshShownValue(); } }
        public List<OptionData> options { get { return m_Options ?? (m_Options = new List<OptionData>()); } set { m_Options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new DropdownEvent()); } set { m_OnValueChanged = value; } }

        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }

        /// <summary>As a dropdown made in the editor has it: a "Label" child showing the caption when none is wired.</summary>
        protected override void Awake()
        {
            base.Awake();
            if (m_CaptionText != null) return;
            GameObject label = new GameObject("Label", typeof(RectTransform));
            label.transform.SetParent(transform, false);
            m_CaptionText = label.AddComponent<Text>();
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            // Unity clamps value into the option range when showing it; this stub shows an empty
            // caption for an out-of-range value.
            OptionData data = m_Value >= 0 && m_Value < options.Count ? options[m_Value] : new OptionData();
            if (m_CaptionText != null) m_CaptionText.text = data.text ?? "";
            if (m_CaptionImage != null) { m_CaptionImage.sprite = data.image; m_CaptionImage.enabled = data.image != null; }
        }

        public void AddOptions(List<OptionData> list) { options.AddRange(list); RefreshShownValue(); }
        public void AddOptions(List<string> list) { foreach (string s in list) options.Add(new OptionData(s)); RefreshShownValue(); }
        public void AddOptions(List<Sprite> list) { foreach (Sprite s in list) options.Add(new OptionData(s)); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }

        /// <summary>Unity opens the option list here; the stand-in prints it (pick one with PointerInput.Type).</summary>
        public void Show()
        {
            List<string> names = new List<string>();
            for (int i = 0; i < options.Count; i++) names.Add(i + ":" + (options[i].text ?? ""));
            Debug.Log("Dropdown " + name + " options: " + string.Join(" | ", names.ToArray()));
        }

        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) Show(); }
    }
}
