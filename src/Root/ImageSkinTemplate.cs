/*
 * Holds the look of a single image and a template that writes a scene Image's look into the game
 * skin's ImageSkin for each listed type. The look is a sprite, a draw type and a color, each
 * behind a change flag. Init hides the template and fills the skins. Refresh repeats the fill, and
 * when languageDependent is set that also looks up the sprite for the current language again.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Root
{
    [System.Serializable]
    public class ImageSkin
    {
        public bool changeSprite;
        public Sprite sprite;
        [SerializeField]
        public Image.Type type;
        public bool changeColor;
        public Color color = Color.white;
        /// <summary>
        /// Without an image the stored color and changeColor stay unchanged.
        /// </summary>
        public void LoadColorFromTemplate(Image i)
        {
            if (i == null)
                return;
            changeColor = true;
            color = i.color;
        }
        public void LoadSpriteFromTemplate(Image i)
        {
            if (i == null)
                return;
            changeSprite = true;
            sprite = i.sprite;
            type = i.type;
        }
        /// <summary>
        /// A null sprite is ignored, so a missing language sprite cannot wipe the sprite loaded
        /// from the template.
        /// </summary>
        public void SetSprite(Sprite s)
        {
            if (s == null)
                return;
            changeSprite = true;
            sprite = s;
        }
    }
    public class ImageSkinTemplate : SkinTemplate
    {
        private Image _image;
        public bool changeSprite;
        public bool changeColor;
        public ImageSkinType[] imageSkinTypes;
        public bool languageDependent;
        [SerializeField]
        private LanguageManager.LanguageSpriteType languageSpriteType;
        [System.Serializable]
        public struct LanguageSpriteVariant
        {
            public Sprite sprite;
            public C.SupportedLanguages language;
        }
        public override void Init()
        {
            base.Init();
            if (imageSkinTypes == null)
                return;
            _image = GetComponent<Image>();
            foreach (ImageSkinType t in imageSkinTypes) SetSkinImage(t);
        }
        private void SetSkinImage(ImageSkinType imageSkinType)
        {
            ImageSkin skin = null;
            if (skin == null && M.UI.gameSkin != null)
                skin = M.UI.gameSkin.GetImageSkin(imageSkinType, true);
            if (skin == null)
                return;
            if (changeColor) skin.LoadColorFromTemplate(_image);
            if (changeSprite) skin.LoadSpriteFromTemplate(_image);
            // Runs after the template sprite is loaded, so a found language sprite overrides it;
            // the lookup is skipped while M.LGM is not initialized.
            if (languageDependent&&M.LGM.Initialized)
            {
                Sprite lang = M.LGM.GetSpriteByType(languageSpriteType, C.LANGUAGE);
                if (lang != null) skin.SetSprite(lang);
            }
        }
        public override void Refresh()
        {
            // Repeats the capture for every listed type, so the language sprite is looked up again
            // with the current C.LANGUAGE.
            foreach (ImageSkinType t in imageSkinTypes) SetSkinImage(t);
        }
    }
}
