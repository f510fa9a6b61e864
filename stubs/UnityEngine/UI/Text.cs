// Stand-in for UnityEngine.UI.Text: it holds its text and font settings; its preferred size is a
// plain estimate from the text and the font size. Nothing is drawn.
using System;
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        /// <summary>
        /// The estimate: a character is half the font size wide, a line 1.15 font sizes high (as
        /// with Unity's default font); rich text tags take no room.
        /// </summary>
        private const float CharacterWidth = 0.5f;
        private const float LineHeight = 1.15f;
        private static readonly Regex s_RichTextTags = new Regex("<[^>]*>");

        private string m_Text = "";

        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        private string[] Lines
        {
            get { return s_RichTextTags.Replace(m_Text, "").Split('\n'); }
        }

        /// <summary>
        /// The width of the longest line, unwrapped.
        /// </summary>
        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in Lines)
                {
                    longest = Math.Max(longest, line.Length);
                }
                return longest * fontSize * CharacterWidth;
            }
        }

        /// <summary>
        /// The height of the lines, wrapped at the rect's width.
        /// </summary>
        public virtual float preferredHeight
        {
            get
            {
                if (m_Text.Length == 0)
                {
                    return 0f;
                }
                float width = rectTransform.rect.width;
                int lines = 0;
                foreach (string line in Lines)
                {
                    float lineWidth = line.Length * fontSize * CharacterWidth;
                    lines += width > 0f ? Math.Max(1, Mathf.CeilToInt(lineWidth / width)) : 1;
                }
                return lines * fontSize * LineHeight;
            }
        }
    }
}
