// Stand-in for UnityEngine.UI.Text and the text enums of UnityEngine: the values are kept; preferred sizes are a plain estimate.
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    /// <summary>The anchors src uses, with Unity's values.</summary>
    public enum TextAnchor { UpperLeft, UpperCenter, MiddleLeft = 3, MiddleCenter, MiddleRight }
    public enum FontStyle { Normal, Bold }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }
}

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] FontStyle m_FontStyle;
        [SerializeField] TextAnchor m_Alignment;
        [SerializeField] float m_LineSpacing = 1f;
        [SerializeField] bool m_RichText = true;
        [SerializeField] bool m_BestFit;
        [SerializeField] int m_MaxSize = 40;
        [SerializeField] HorizontalWrapMode m_HorizontalOverflow;
        [SerializeField] VerticalWrapMode m_VerticalOverflow;

        /// <summary>null reads back as "", as in Unity.</summary>
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public Font font { get => m_Font; set => m_Font = value; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public FontStyle fontStyle { get => m_FontStyle; set => m_FontStyle = value; }
        public TextAnchor alignment { get => m_Alignment; set => m_Alignment = value; }
        public float lineSpacing { get => m_LineSpacing; set => m_LineSpacing = value; }
        public bool supportRichText { get => m_RichText; set => m_RichText = value; }
        public bool resizeTextForBestFit { get => m_BestFit; set => m_BestFit = value; }
        public int resizeTextMaxSize { get => m_MaxSize; set => m_MaxSize = value; }
        public HorizontalWrapMode horizontalOverflow { get => m_HorizontalOverflow; set => m_HorizontalOverflow = value; }
        public VerticalWrapMode verticalOverflow { get => m_VerticalOverflow; set => m_VerticalOverflow = value; }

        // The estimate: a narrow (Latin) character is half the font size wide, a wide (CJK) one the full size;
        // a line is fontSize * lineSpacing high; rich-text tags take no room; with Wrap, lines wrap at the rect's width.
        static float Width(string line) => line.Sum(c => c < '\u1100' ? 0.5f : 1f);
        string[] Lines() => (m_RichText ? Regex.Replace(m_Text, "<[^>]*>", "") : m_Text).Split('\n');

        public virtual float preferredWidth => Lines().Max(Width) * m_FontSize;

        public virtual float preferredHeight
        {
            get
            {
                float wrapAt = m_HorizontalOverflow == HorizontalWrapMode.Wrap ? rectTransform.rect.width : 0f;
                float lines = Lines().Sum(l => wrapAt > 0f ? Mathf.Max(1f, Mathf.Ceil(Width(l) * m_FontSize / wrapAt)) : 1f);
                return lines * m_FontSize * m_LineSpacing;
            }
        }
    }
}
