// Stand-in for the TextMesh Pro package (TMPro): text components with an approximate measurer
// (a glyph is fontSize * 0.5 wide, a line fontSize * 1.2 high, words wrapped to the rect's width,
// rich-text tags not shown), links, and the input field with its events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.Object
    {
    }

    public struct TMP_LinkInfo
    {
        public TMP_Text textComponent;
        public int hashCode;
        public int linkIdFirstCharacterIndex;
        public int linkIdLength;
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
        internal string id;
        internal string linkText;

        public string GetLinkID() => id ?? "";
        public string GetLinkText() => linkText ?? "";
    }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount;
        public int lineCount;
        public int linkCount;
        public TMP_LinkInfo[] linkInfo = Array.Empty<TMP_LinkInfo>();

        public TMP_TextInfo(TMP_Text textComponent) { this.textComponent = textComponent; }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        private static readonly HashSet<string> Tags = new HashSet<string>
        {
            "b", "i", "u", "s", "color", "size", "font", "link", "sprite", "br", "style", "mark", "align", "alpha",
            "cspace", "indent", "line-height", "line-indent", "lowercase", "uppercase", "smallcaps", "allcaps",
            "margin", "mspace", "noparse", "nobr", "page", "pos", "rotate", "space", "sub", "sup", "voffset",
            "width", "material", "gradient", "font-weight", "strikethrough", "underline"
        };

        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected float m_fontSize = 36;
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] protected bool m_enableWordWrapping = true;
        [SerializeField] protected bool m_enableExtraPadding;
        [SerializeField] protected Vector4 m_margin;

        public virtual string text { get => m_text; set => m_text = value; }
        public TMP_FontAsset font { get => m_fontAsset; set => m_fontAsset = value; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public bool richText { get => m_isRichText; set => m_isRichText = value; }
        public bool enableWordWrapping { get => m_enableWordWrapping; set => m_enableWordWrapping = value; }
        public bool extraPadding { get => m_enableExtraPadding; set => m_enableExtraPadding = value; }

        /// <summary>Left, top, right and bottom insets of the text area.</summary>
        public virtual Vector4 margin { get => m_margin; set => m_margin = value; }

        private float GlyphWidth => m_fontSize * 0.5f;
        private float LineHeight => m_fontSize * 1.2f;
        private float WrapWidth => rectTransform == null ? 0 : rectTransform.rect.width - m_margin.x - m_margin.z;

        public TMP_TextInfo textInfo
        {
            get
            {
                // Each read builds a new TMP_TextInfo from the current text, and
                // linkIdFirstCharacterIndex stays 0. In TextMesh Pro, textInfo returns one cached
                // object, filled in when the mesh is generated, and that index points to the link
                // id in the source text.
                var visible = Visible(out var links);
                var lines = Lines(visible, WrapWidth);
                return new TMP_TextInfo(this)
                {
                    characterCount = visible.Length, lineCount = lines.Count, linkCount = links.Count,
                    linkInfo = links.Select(l => new TMP_LinkInfo
                    {
                        textComponent = this, id = l.id, linkText = visible.Substring(l.first, l.length), hashCode = l.id.GetHashCode(),
                        linkIdLength = l.id.Length, linkTextfirstCharacterIndex = l.first, linkTextLength = l.length
                    }).ToArray()
                };
            }
        }

        /// <summary>Nothing is meshed: text info and sizes are always computed from the current text.</summary>
        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
        }

        public float preferredWidth
        {
            get
            {
                var visible = Visible(out _);
                if (visible.Length == 0) return 0;
                return visible.Split('\n').Max(p => p.TrimEnd().Length) * GlyphWidth + m_margin.x + m_margin.z;
            }
        }

        public float preferredHeight
        {
            get
            {
                var visible = Visible(out _);
                if (visible.Length == 0) return 0;
                return Lines(visible, WrapWidth).Count * LineHeight + m_margin.y + m_margin.w;
            }
        }

        /// <summary>The size of the text as laid out in the rect, without margins.</summary>
        public Vector2 GetRenderedValues() => GetRenderedValues(true);

        public Vector2 GetRenderedValues(bool onlyVisibleCharacters)
        {
            // onlyVisibleCharacters is ignored: both overloads measure every shown character with
            // the fixed glyph size, rounding each line's width down to its trimmed length. In
            // TextMesh Pro, the flag decides whether characters that are not visible count toward
            // the bounds.
            var visible = Visible(out _);
            if (visible.Trim().Length == 0) return Vector2.zero;
            var lines = Lines(visible, WrapWidth);
            var widest = lines.Max(l => visible.Substring(l.start, l.length).TrimEnd().Length);
            return new Vector2(widest * GlyphWidth, lines.Count * LineHeight);
        }

        /// <summary>A character's box in the rect's space, laid out from the top left.</summary>
        internal Rect CharacterBox(int index)
        {
            var visible = Visible(out _);
            var lines = Lines(visible, WrapWidth);
            var r = rectTransform.rect;
            for (var line = 0; line < lines.Count; line++)
            {
                var (start, length) = lines[line];
                if (index < start || index >= start + length) continue;
                var top = r.yMax - m_margin.y - line * LineHeight;
                return new Rect(r.xMin + m_margin.x + (index - start) * GlyphWidth, top - LineHeight, GlyphWidth, LineHeight);
            }
            return new Rect(0, 0, 0, 0);
        }

        /// <summary>The characters shown (tags removed, a sprite one character) and the links among them.</summary>
        internal string Visible(out List<(string id, int first, int length)> links)
        {
            links = new List<(string, int, int)>();
            var s = m_text ?? "";
            if (!m_isRichText) return s;
            var sb = new StringBuilder();
            string openId = null;
            var openAt = 0;
            for (var i = 0; i < s.Length; i++)
            {
                var close = s[i] == '<' ? s.IndexOf('>', i + 1) : -1;
                if (close > i)
                {
                    var tag = s.Substring(i + 1, close - i - 1).Trim();
                    var name = tag.TrimStart('/').Split('=', ' ')[0].ToLowerInvariant();
                    if (Tags.Contains(name) || tag.StartsWith("#"))
                    {
                        if (name == "br") sb.Append('\n');
                        else if (name == "sprite" && !tag.StartsWith("/")) sb.Append('\uFFFC');
                        else if (name == "link" && !tag.StartsWith("/"))
                        {
                            var eq = tag.IndexOf('=');
                            openId = eq < 0 ? "" : tag.Substring(eq + 1).Trim().Trim('"', '\'');
                            openAt = sb.Length;
                        }
                        else if (name == "link" && openId != null)
                        {
                            links.Add((openId, openAt, sb.Length - openAt));
                            openId = null;
                        }
                        i = close;
                        continue;
                    }
                }
                sb.Append(s[i]);
            }
            return sb.ToString();
        }

        /// <summary>Lines as (start, length) in the visible text: paragraphs, words wrapped to the width.</summary>
        private List<(int start, int length)> Lines(string visible, float width)
        {
            var lines = new List<(int, int)>();
            var capacity = m_enableWordWrapping && width > 0 && GlyphWidth > 0
                ? Math.Max(1, (int)Math.Floor(width / GlyphWidth + 1e-4))
                : int.MaxValue;
            var start = 0;
            for (var p = 0; p <= visible.Length; p++)
            {
                if (p < visible.Length && visible[p] != '\n') continue;
                var lineStart = start;
                while (p - lineStart > capacity)
                {
                    var cut = lineStart + capacity;
                    var space = visible.LastIndexOf(' ', cut, cut - lineStart);
                    if (space > lineStart)
                    {
                        lines.Add((lineStart, space - lineStart));
                        lineStart = space + 1;
                    }
                    else
                    {
                        lines.Add((lineStart, capacity));
                        lineStart = cut;
                    }
                }
                lines.Add((lineStart, p - lineStart));
                start = p + 1;
            }
            return lines;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_SelectionCaret : MaskableGraphic
    {
    }

    public static class TMP_TextUtilities
    {
        /// <summary>The index of the link under a screen point, or -1.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            var rt = text.rectTransform;
            if (rt == null) return -1;
            // The camera argument is ignored, and the screen point always maps through the
            // screen-centred world origin. In TextMesh Pro, the camera converts the point for
            // camera-space and world-space canvases. The returned index follows the link order
            // that Visible yields.
            var local = (Vector2)rt.InverseTransformPoint(RectTransformUtility.ScreenToWorld(position));
            text.Visible(out var links);
            for (var i = 0; i < links.Count; i++)
            for (var k = links[i].first; k < links[i].first + links[i].length; k++)
                if (text.CharacterBox(k).Contains(local)) return i;
            return -1;
        }
    }

    public class TMP_InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SelectionEvent : UnityEvent<string>
        {
        }

        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] protected string m_Text = "";
        [SerializeField] protected int m_CaretWidth = 1;
        [SerializeField] protected TMP_FontAsset m_GlobalFontAsset;
        [SerializeField] private bool m_ReadOnly;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] private SelectionEvent m_OnSelect = new SelectionEvent();
        [SerializeField] private SelectionEvent m_OnDeselect = new SelectionEvent();
        private bool m_AllowInput;

        public TMP_Text textComponent
        {
            get => m_TextComponent;
            set
            {
                m_TextComponent = value;
                UpdateLabel();
            }
        }

        public Graphic placeholder
        {
            get => m_Placeholder;
            set
            {
                m_Placeholder = value;
                UpdateLabel();
            }
        }

        public string text { get => m_Text; set => SetText(value); }
        public int caretWidth { get => m_CaretWidth; set => m_CaretWidth = Math.Max(1, value); }
        public bool readOnly { get => m_ReadOnly; set => m_ReadOnly = value; }
        public bool isFocused => m_AllowInput;
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }
        public SelectionEvent onSelect { get => m_OnSelect; set => m_OnSelect = value; }
        public SelectionEvent onDeselect { get => m_OnDeselect; set => m_OnDeselect = value; }

        public TMP_FontAsset fontAsset
        {
            get => m_GlobalFontAsset;
            set
            {
                m_GlobalFontAsset = value;
                if (m_TextComponent != null) m_TextComponent.font = value;
                if (m_Placeholder is TMP_Text p) p.font = value;
            }
        }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        /// <summary>As the property does in the engine: a changed text fires onValueChanged, then the label shows it.</summary>
        protected void SetText(string value, bool sendCallback = true)
        {
            value ??= "";
            if (m_Text == value) return;
            m_Text = value;
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
            UpdateLabel();
        }

        private void UpdateLabel()
        {
            if (m_TextComponent != null) m_TextComponent.text = m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_Text ??= "";
            if (m_TextComponent != null && GetComponentsInChildren<TMP_SelectionCaret>(true).Length == 0)
            {
                var caret = new GameObject("Caret");
                caret.AddComponent<RectTransform>();
                caret.AddComponent<TMP_SelectionCaret>().raycastTarget = false;
                caret.layer = gameObject.layer;
                var rt = (RectTransform)caret.transform;
                rt.SetParent(m_TextComponent.transform.parent, false);
                rt.SetAsFirstSibling();
                if (m_TextComponent.transform is RectTransform text)
                {
                    rt.anchorMin = text.anchorMin;
                    rt.anchorMax = text.anchorMax;
                    rt.pivot = text.pivot;
                    rt.sizeDelta = text.sizeDelta;
                    rt.anchoredPosition = text.anchoredPosition;
                    rt.localScale = text.localScale;
                }
            }
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            // Editing starts at once, so isFocused is already true when this returns. In TextMesh
            // Pro, the field is only flagged to activate and becomes focused on its next update.
            m_AllowInput = true;
        }

        /// <summary>Ends editing: onEndEdit with the text, if the field was being edited.</summary>
        public void DeactivateInputField(bool clearSelection = false)
        {
            // clearSelection is ignored, since the stub keeps no text selection; in TextMesh Pro
            // the flag decides whether the selection is cleared when editing ends.
            if (!m_AllowInput) return;
            m_AllowInput = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            m_OnSelect.Invoke(m_Text);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
            m_OnDeselect.Invoke(m_Text);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }

        /// <summary>The input module's submit on the selected, unfocused field starts editing.</summary>
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            if (!isFocused) ActivateInputField();
        }

        /// <summary>
        /// Host: a person clicks the field (unless it is being edited) and types the text in place
        /// of what was there; onValueChanged fires once. False when the field takes no input.
        /// </summary>
        public bool Type(string value)
        {
            if (!IsActive() || !IsInteractable() || m_ReadOnly) return false;
            if (!isFocused) SimulatedPointer.Click(gameObject);
            if (!isFocused) ActivateInputField();
            text = value;
            return true;
        }

        /// <summary>Host: Return in a field being edited: onSubmit, then editing ends (onEndEdit).</summary>
        public void Submit()
        {
            if (!isFocused) return;
            m_OnSubmit.Invoke(m_Text);
            DeactivateInputField();
        }
    }
}
