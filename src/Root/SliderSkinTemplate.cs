/*
 * Stores a slider's look: four ImageSkins plus the fill method, origin, direction and clockwise
 * setting. A template copies a scene Slider into the game skin's SliderSkin for each listed type.
 * Images are always captured. The fill and direction parameters are captured only when the
 * template's changeSliderType is set, and capturing them sets the skin's own changeSliderType.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Root
{
    [System.Serializable]
    public class SliderSkin
    {
        public enum SliderType
        {
            radial,
            linear
        }
        public ImageSkin background = new ImageSkin();
        public ImageSkin foreground = new ImageSkin();
        public ImageSkin handle = new ImageSkin();
        public ImageSkin fill = new ImageSkin();
        public bool changeSliderType;
        public Image.FillMethod fillMethod;
        /// <summary>
        /// Kept as the raw int that Image uses; its meaning depends on fillMethod, e.g. for
        /// Horizontal 0 is left and 1 is right.
        /// </summary>
        public int fillOrigin;
        public bool clockwise;
        public bool overrideFillDirection;
        public Slider.Direction sliderDirection;
        public void LoadFromTemplate(Slider slider)
        {
            LoadImagesFromTemplate(slider);
            LoadParamsFromTemplate(slider);
        }
        public void LoadImagesFromTemplate(Slider slider)
        {
            SetImageSkinFromImage(background, slider.background);
            SetImageSkinFromImage(foreground, slider.foreground);
            SetImageSkinFromImage(handle, slider.handle);
            SetImageSkinFromImage(fill, slider.fill);
        }

        /// <summary>
        /// Reads slider.fill directly, so unlike the image capture it needs a fill image assigned;
        /// overrideFillDirection is not touched.
        /// </summary>
        public void LoadParamsFromTemplate(Slider slider)
        {
            changeSliderType = true;
            fillMethod = slider.fill.fillMethod;
            fillOrigin = slider.fill.fillOrigin;
            clockwise = slider.fill.fillClockwise;
            sliderDirection = slider.direction;
        }

        /// <summary>
        /// A missing part leaves that ImageSkin as it was; a present one sets both flags and copies
        /// sprite, draw type and color.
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
    public class SliderSkinTemplate : SkinTemplate
    {
        public bool changeSliderType;
        public SliderSkinType[] sliderSkinTypes;
        private Slider _slider;
        public override void Init()
        {
            // Looked up before base.Init hides the object and before the null check.
            _slider = GetComponent<Slider>();
            base.Init();
            if (sliderSkinTypes == null)
                return;
            foreach (SliderSkinType t in sliderSkinTypes) SetSkinSlider(t);
        }
        private void SetSkinSlider(SliderSkinType sliderSkinType)
        {
            SliderSkin skin = null;
            if (skin == null&&M.UI.gameSkin!=null)
                skin = M.UI.gameSkin.GetSliderSkin(sliderSkinType, true);
            if (skin == null)
                return;
            skin.LoadImagesFromTemplate(_slider);
            if (changeSliderType) skin.LoadParamsFromTemplate(_slider);
        }
    }
}
