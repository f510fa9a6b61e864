/*
 * Describes a panel's look and a template component that copies a scene Panel into the game skin's
 * PanelSkin for each listed type. The look is sprite, draw type and color for the background and
 * frame, plus a text skin. The template's flags choose whether sprites, colors and text are
 * captured. Panel.UISkin later reads the same change flags to decide what to override, and it
 * hides any part left without a sprite.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Root
{
    [System.Serializable]
    public class PanelSkin
    {
        [System.Serializable]
        public class PanelImageSettings
        {
            public bool changeSprite;
            public Sprite sprite;
            public bool changeColor;
            public Color color;
            [SerializeField]
            public Image.Type spriteType;
        }
        /// <summary>
        /// The change flags in each block are what Panel.SetElementSkin checks before overriding
        /// sprite or color.
        /// </summary>
        public PanelImageSettings backgroundImageSettings = new PanelImageSettings();
        public PanelImageSettings frameSettings = new PanelImageSettings();
        /// <summary>
        /// Panel.UISkin applies this to the panel's Text.
        /// </summary>
        public TextSkin buttonText = new TextSkin();

        public void LoadColorsFromTemplate(Panel panel)
        {
            SetColorFromImage(backgroundImageSettings, panel.background);
            SetColorFromImage(frameSettings, panel.frame);
        }
        public void LoadSpritesFromTemplate(Panel panel)
        {
            SetSpriteFromImage(backgroundImageSettings, panel.background);
            SetSpriteFromImage(frameSettings, panel.frame);
        }
        /// <summary>
        /// Leaves the block untouched when the panel lacks that image, so a changeColor set by an
        /// earlier capture stays.
        /// </summary>
        private void SetColorFromImage(PanelImageSettings settings, Image image)
        {
            if (image == null)
                return;
            settings.changeColor = true;
            settings.color = image.color;
        }
        /// <summary>
        /// Stores the Image.Type with the sprite so sliced or tiled panels draw the same way when
        /// the skin is reapplied.
        /// </summary>
        private void SetSpriteFromImage(PanelImageSettings settings, Image image)
        {
            if (image == null)
                return;
            settings.changeSprite = true;
            settings.sprite = image.sprite;
            settings.spriteType = image.type;
        }
    }
    public class PanelSkinTemplate : SkinTemplate
    {
        private Panel _panel;
        public bool changeSprite;
        public bool changeColor;
        public bool changeText;
        public PanelSkinType[] panelSkinTypes;
        public override void Init()
        {
            // Deactivates the template object first, even if no skin types are listed.
            base.Init();
            if (panelSkinTypes == null)
                return;
            _panel = GetComponent<Panel>();
            foreach (PanelSkinType t in panelSkinTypes) SetSkinImage(t);
        }
        /// <summary>
        /// Does nothing when there is no gameSkin or no matching PanelSkin. Otherwise each enabled
        /// flag overwrites its part: sprites first, then colors, then text, which keeps its old
        /// values if the panel has no Text.
        /// </summary>
        private void SetSkinImage(PanelSkinType skinType)
        {
            PanelSkin skin = null;
            if (skin == null && M.UI.gameSkin != null)
                skin = M.UI.gameSkin.GetPanelSkin(skinType, true);
            if (skin == null)
                return;
            if (changeSprite) skin.LoadSpritesFromTemplate(_panel);
            if (changeColor) skin.LoadColorsFromTemplate(_panel);
            if (changeText)
            {
                skin.buttonText.LoadFromTemplate(_panel.text);
            }

        }
    }
}
