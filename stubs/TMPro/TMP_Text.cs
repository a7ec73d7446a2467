// Stand-in for TextMesh Pro's text components (TMP_Text, TextMeshProUGUI, TextMeshPro) and TMP_FontAsset: they hold text, font and settings; nothing is laid out or drawn.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, TopFlush = 272,
        Left = 513, Center = 514, Right = 516, Justified = 520, Flush = 528, CenterGeoAligned = 544,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032,
        BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052,
        MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, MidlineJustified = 4104,
        CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196,
    }

    public enum TextOverflowModes { Overflow = 0, Ellipsis = 1, Masking = 2, Truncate = 3, ScrollRect = 4, Page = 5, Linked = 6 }

    [System.Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64 }

    public class TMP_FontAsset : ScriptableObject
    {
        public Material material;
        public Texture2D atlas;
        public List<TMP_FontAsset> fallbackFontAssetTable = new List<TMP_FontAsset>();
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected float m_fontSizeMin = 18f;
        [SerializeField] protected float m_fontSizeMax = 72f;
        [SerializeField] protected bool m_enableAutoSizing;
        [SerializeField] protected FontStyles m_fontStyle;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected TextOverflowModes m_overflowMode;
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] protected bool m_enableWordWrapping = true;
        [SerializeField] protected float m_characterSpacing;
        [SerializeField] protected float m_lineSpacing;
        [SerializeField] protected int m_maxVisibleCharacters = 99999;
        [SerializeField] protected int m_pageToDisplay = 1;

        private static TMP_FontAsset s_DefaultFont;

        // As TMP does: a text with no font gets the default font asset (TMP_Settings' LiberationSans SDF).
        protected override void Awake()
        {
            base.Awake();
            if (m_fontAsset == null)
            {
                if (s_DefaultFont == null)
                {
                    s_DefaultFont = ScriptableObject.CreateInstance<TMP_FontAsset>();
                    s_DefaultFont.name = "LiberationSans SDF";
                    s_DefaultFont.material = new Material((Shader)null) { name = "LiberationSans SDF Material" };
                }
                m_fontAsset = s_DefaultFont;
            }
        }

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public void SetText(string sourceText) => text = sourceText;
        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;
        public void SetText(System.Text.StringBuilder sourceText) => text = sourceText?.ToString();

        public TMP_FontAsset font { get => m_fontAsset; set => m_fontAsset = value; }
        public virtual Material fontSharedMaterial
        {
            get => m_sharedMaterial != null ? m_sharedMaterial : m_fontAsset != null ? m_fontAsset.material : null;
            set { if (m_sharedMaterial != value) SetSharedMaterial(value); }
        }
        public virtual Material fontMaterial { get => fontSharedMaterial; set => fontSharedMaterial = value; }
        protected virtual void SetSharedMaterial(Material mat) => m_sharedMaterial = mat;

        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public float fontSizeMin { get => m_fontSizeMin; set => m_fontSizeMin = value; }
        public float fontSizeMax { get => m_fontSizeMax; set => m_fontSizeMax = value; }
        /// <summary>
        /// Nothing sizes the text in this stub, so fontSize keeps its set value with auto sizing
        /// on, while TMP's layout changes it to a size between fontSizeMin and fontSizeMax.
        /// </summary>
        public bool enableAutoSizing { get => m_enableAutoSizing; set => m_enableAutoSizing = value; }
        public FontStyles fontStyle { get => m_fontStyle; set => m_fontStyle = value; }
        public TextAlignmentOptions alignment { get => m_textAlignment; set => m_textAlignment = value; }
        public TextOverflowModes overflowMode { get => m_overflowMode; set => m_overflowMode = value; }
        public bool richText { get => m_isRichText; set => m_isRichText = value; }
        public bool enableWordWrapping { get => m_enableWordWrapping; set => m_enableWordWrapping = value; }
        public float characterSpacing { get => m_characterSpacing; set => m_characterSpacing = value; }
        public float lineSpacing { get => m_lineSpacing; set => m_lineSpacing = value; }
        public int maxVisibleCharacters { get => m_maxVisibleCharacters; set => m_maxVisibleCharacters = value; }
        public int pageToDisplay { get => m_pageToDisplay; set => m_pageToDisplay = value; }

        // A rough measure with no font metrics: half an em per character, 1.2 em per line.
        public Vector2 GetPreferredValues(string text)
        {
            if (string.IsNullOrEmpty(text)) return Vector2.zero;
            string[] lines = text.Split('\n');
            int longest = 0;
            foreach (var l in lines) longest = Mathf.Max(longest, l.Length);
            return new Vector2(longest * m_fontSize * 0.5f, lines.Length * m_fontSize * 1.2f);
        }
        public Vector2 GetPreferredValues() => GetPreferredValues(m_text);
        public float preferredWidth => GetPreferredValues().x;
        public float preferredHeight => GetPreferredValues().y;
        /// <summary>
        /// Does nothing here, while TMP regenerates the text mesh and refills textInfo.
        /// </summary>
        public void ForceMeshUpdate() { }

        // No layout here: pages come only from explicit <page> tags.
        public TMP_TextInfo textInfo => new TMP_TextInfo
        {
            characterCount = m_text.Length,
            pageCount = 1 + System.Text.RegularExpressions.Regex.Matches(m_text, "<page>", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Count,
        };
    }

    public class TMP_TextInfo
    {
        /// <summary>
        /// In this stub this is the raw string length, rich text tags included, while TMP counts
        /// the parsed characters without tags.
        /// </summary>
        public int characterCount;
        public int pageCount;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text
    {
        // The MeshRenderer Unity requires beside a TextMeshPro, added on first use.
        public new Renderer renderer
        {
            get
            {
                var r = GetComponent<Renderer>();
                return r != null ? r : gameObject.AddComponent<MeshRenderer>();
            }
        }
    }
}
