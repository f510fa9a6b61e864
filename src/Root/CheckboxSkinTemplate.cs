/*
 * Stores a checkbox's background, frame and checkmark looks as ImageSkins and lets a template
 * checkbox in the scene write them into the game skin. The template hides itself first, then fills
 * one entry per listed checkbox skin type.
 */
using UnityEngine;

namespace Root
{
    [System.Serializable]
    public class CheckboxSkin
    {
        public ImageSkin background = new ImageSkin();
        public ImageSkin frame = new ImageSkin();
        public ImageSkin checkmark = new ImageSkin();

        public void LoadFromTemplate(Checkbox checkbox)
        {
            SetImageSkinFromImage(background, checkbox.background);
            SetImageSkinFromImage(frame, checkbox.frame);
            SetImageSkinFromImage(checkmark, checkbox.checkmark);
        }

        /// <summary>
        /// Captures sprite, draw type and color together and raises both change flags; a missing
        /// image leaves that part's stored skin as it was.
        /// </summary>
        private void SetImageSkinFromImage(ImageSkin skin, Image image)
        {
            if (image == null)
                return;
            skin.changeSprite = true;
            skin.sprite = image.sprite;
            skin.type = image.type;
            skin.changeColor = true;
            skin.color = image.color;
        }
    }
    public class CheckboxSkinTemplate : SkinTemplate
    {
        public CheckboxSkinType[] checkboxSkinTypes;
        private Checkbox _checkbox;

        public override void Init()
        {
            base.Init();
            if (checkboxSkinTypes == null)
                return;
            _checkbox = GetComponent<Checkbox>();
            foreach (CheckboxSkinType t in checkboxSkinTypes) SetSkinCheckbox(t);
        }

        /// <summary>
        /// There are no capture flags here: every part the checkbox has is overwritten in each skin
        /// found.
        /// </summary>
        private void SetSkinCheckbox(CheckboxSkinType checkboxSkinType)
        {
            CheckboxSkin skin = null;
            if (skin == null && M.UI.gameSkin != null)
                skin = M.UI.gameSkin.GetCheckboxSkin(checkboxSkinType, true);
            if (skin == null)
                return;
            skin.LoadFromTemplate(_checkbox);
        }
    }
}
