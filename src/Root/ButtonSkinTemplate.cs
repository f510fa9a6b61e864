/*
 * Defines the stored look of a button and a template component that fills it from a Button laid
 * out in the scene. The look covers sprite, color and sprite type for six image parts, a color
 * block and text settings. On Init the template hides itself, then for each listed skin type it
 * fetches the matching ButtonSkin from gameSkin and overwrites the parts chosen by its three
 * flags. The Load methods set a part's change flag only when the button has that image, so missing
 * parts keep their earlier settings.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Root
{
    [System.Serializable]
    public class ButtonSkin
    {
        [System.Serializable]
        public class ButtonImageSettings
        {
            public bool changeSprite;
            public Sprite sprite;
            public bool changeColor;
            public Color color;
            [SerializeField]
            public Image.Type spriteType;
        }
        /// <summary>
        /// One settings block per button part; the change flags mark which values were captured
        /// from a template.
        /// </summary>
        public ButtonImageSettings backgroundImageSettings = new ButtonImageSettings();
        public ButtonImageSettings selectionFrameSettings = new ButtonImageSettings();
        public ButtonImageSettings frameSettings = new ButtonImageSettings();
        public ButtonImageSettings shineSettings = new ButtonImageSettings();
        public ButtonImageSettings shadowSettings = new ButtonImageSettings();
        public ButtonImageSettings highlightSettings = new ButtonImageSettings();
        public ColorBlock backgroundColorBlock;
        public TextSkin buttonText = new TextSkin();
        /// <summary>
        /// Copies the four state colors and the multiplier one by one, so other ColorBlock fields
        /// such as fadeDuration keep their stored values; then records each present part's color.
        /// </summary>
        public void LoadColorsFromTemplate(Button button)
        {
            backgroundColorBlock.normalColor = button.colors.normalColor;
            backgroundColorBlock.pressedColor = button.colors.pressedColor;
            backgroundColorBlock.highlightedColor = button.colors.highlightedColor;
            backgroundColorBlock.disabledColor = button.colors.disabledColor;
            backgroundColorBlock.colorMultiplier = button.colors.colorMultiplier;
            SetColorFromImage(selectionFrameSettings, button.selectionFrame);
            SetColorFromImage(backgroundImageSettings, button.background);
            SetColorFromImage(frameSettings, button.frame);
            SetColorFromImage(shineSettings, button.shine);
            SetColorFromImage(shadowSettings, button.shadow);
            SetColorFromImage(highlightSettings, button.highlight);
        }
        public void LoadSpritesFromTemplate(Button button)
        {
            SetSpriteFromImage(selectionFrameSettings, button.selectionFrame);
            SetSpriteFromImage(backgroundImageSettings, button.background);
            SetSpriteFromImage(frameSettings, button.frame);
            SetSpriteFromImage(shineSettings, button.shine);
            SetSpriteFromImage(shadowSettings, button.shadow);
            SetSpriteFromImage(highlightSettings, button.highlight);

        }
        /// <summary>
        /// A null image leaves the settings, changeColor included, as they were instead of clearing
        /// them.
        /// </summary>
        private void SetColorFromImage(ButtonImageSettings settings, Image image)
        {
            if (image == null)
                return;
            settings.changeColor = true;
            settings.color = image.color;
        }
        /// <summary>
        /// The sprite and its Image.Type are taken together so a sliced or tiled sprite keeps its
        /// draw mode.
        /// </summary>
        private void SetSpriteFromImage(ButtonImageSettings settings, Image image)
        {
            if (image == null)
                return;
            settings.changeSprite = true;
            settings.sprite = image.sprite;
            settings.spriteType = image.type;
        }
    }
    public class ButtonSkinTemplate : SkinTemplate
    {
        private Button _button;
        public bool changeSprite;
        public bool changeColor;
        public bool changeText;
        public ButtonSkinType[] buttonSkinTypes;
        public override void Init()
        {
            // Runs first, so the template object is deactivated even when no skin types are set.
            base.Init();
            if (buttonSkinTypes == null)
                return;
            _button = GetComponent<Button>();
            foreach (ButtonSkinType t in buttonSkinTypes) SetSkinImage(t);
        }
        /// <summary>
        /// Does nothing when there is no gameSkin or no skin for this type. Otherwise each flag
        /// runs its own step, sprites before colors; e.g. changeColor alone updates only the part
        /// colors and the color block.
        /// </summary>
        private void SetSkinImage(ButtonSkinType skinType)
        {
            ButtonSkin skin = null;
            if (skin == null && M.UI.gameSkin != null)
                skin = M.UI.gameSkin.GetButtonSkin(skinType, true);
            if (skin == null)
                return;
            if (changeSprite) skin.LoadSpritesFromTemplate(_button);
            if (changeColor) skin.LoadColorsFromTemplate(_button);
            if (changeText)
            {
                // LoadFromTemplate returns at once if the button has no Text, leaving the stored
                // text settings unchanged.
                skin.buttonText.LoadFromTemplate(_button.text);
            }

        }
    }
}
