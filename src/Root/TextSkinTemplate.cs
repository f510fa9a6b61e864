/*
 * Describes a text style (font, color, size, style and outline) and a template that copies a scene
 * Text into the game skin's TextSkin for each listed type after hiding itself. When
 * languageDependent is set, a matching entry in languageVariants swaps the font for
 * M.LGM.LanguageFont and sets size and style for the current C.LANGUAGE. Refresh reruns the whole
 * capture.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Root
{
    [System.Serializable]
    public class TextSkin
    {
        /// <summary>
        /// The font has no change flag; LoadFromTemplate copies it whenever a Text is given.
        /// </summary>
        public Font textFont;
        public bool changeColor;
        public Color textColor;
        public bool changeSize;
        public int textSize;
        public bool changeStyle;
        public FontStyle style;
        public bool changeOutline;
        public Vector2 outlineDistance;
        public Color outlineColor;
        public void LoadFromTemplate(Text text)
        {
            if (text == null)
                return;
            textFont = text.font;
            changeColor = true;
            textColor = text.color;
            changeSize = true;
            textSize = text.fontSize;
            changeStyle = true;
            style = text.fontStyle;
            // changeOutline is set either way: a missing or disabled Outline stores Color.clear
            // and a zero distance instead of keeping older values.
            Outline o = text.GetComponent<Outline>();
            changeOutline = true;
            if (o == null||!o.enabled)
            {
                outlineColor = Color.clear;
                outlineDistance = Vector2.zero;
                return;
            }
            outlineColor = o.effectColor;
            outlineDistance = o.effectDistance;
        }
    }
    public class TextSkinTemplate : SkinTemplate
    {
        public TextSkinType[] textSkinTypes;
        [System.Serializable]
        public struct LanguageFontVariant
        {
            public C.SupportedLanguages language;
            public int size;
            public FontStyle style;
        }
        private Text _text;
        public bool languageDependent;
        public LanguageFontVariant[] languageVariants;
        public override void Init()
        {
            _text = GetComponent<Text>();
            base.Init();
            if (textSkinTypes == null)
                return;
            Refresh();
        }
        private void SetSkinText(TextSkinType textSkinType)
        {
            TextSkin skin = null;
            if (skin == null && M.UI.gameSkin != null)
                skin = M.UI.gameSkin.GetTextSkin(textSkinType, true);
            if (skin == null)
                return;
            skin.LoadFromTemplate(_text);
            if(languageDependent)
            {
                // Every matching entry is applied in order, so with duplicates for one language
                // the last one wins; e.g. two entries for the current language with sizes 20 and
                // 24 leave textSize at 24. The style is written without setting changeStyle, which
                // LoadFromTemplate has already set.
                for(int i=0;i<languageVariants.Length;i++)
                {
                    if(languageVariants[i].language==C.LANGUAGE)
                    {
                        skin.textFont = M.LGM.LanguageFont;
                        skin.changeSize = true;
                        skin.textSize = languageVariants[i].size;
                        skin.style = languageVariants[i].style;
                    }
                }
            }
        }
        public override void Refresh()
        {
            foreach (TextSkinType t in textSkinTypes) SetSkinText(t);
        }
    }
}
