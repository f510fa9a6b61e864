/*
 * Stores a scrollbar's background and handle looks plus its direction, and a template that copies
 * a scene Scrollbar's images into the game skin's ScrollbarSkin for each listed type after hiding
 * itself.
 */
using UnityEngine;

namespace Root
{
    [System.Serializable]
    public class ScrollbarSkin
    {
        public ImageSkin background = new ImageSkin();
        public ImageSkin handle = new ImageSkin();
        public UnityEngine.UI.Scrollbar.Direction sliderDirection;

        /// <summary>
        /// Captures both images and direction; the template calls only LoadImagesFromTemplate, so
        /// the direction is captured only through this method or LoadParamsFromTemplate.
        /// </summary>
        public void LoadFromTemplate(Scrollbar scrollbar)
        {
            LoadImagesFromTemplate(scrollbar);
            LoadParamsFromTemplate(scrollbar);
        }

        public void LoadImagesFromTemplate(Scrollbar scrollbar)
        {
            SetImageSkinFromImage(background, scrollbar.background);
            SetImageSkinFromImage(handle, scrollbar.handle);
        }

        public void LoadParamsFromTemplate(Scrollbar scrollbar)
        {
            sliderDirection = scrollbar.direction;
        }

        /// <summary>
        /// Each present image sets both change flags and copies sprite, draw type and color; a null
        /// image keeps the earlier values.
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
    public class ScrollbarSkinTemplate : SkinTemplate
    {
        public ScrollbarSkinType[] scrollbarSkinTypes;
        private Scrollbar _scrollbar;

        public override void Init()
        {
            // Resolved before base.Init deactivates the object and before the null check, so the
            // reference is set even without skin types.
            _scrollbar = GetComponent<Scrollbar>();
            base.Init();
            if (scrollbarSkinTypes == null)
                return;
            foreach (ScrollbarSkinType t in scrollbarSkinTypes) SetSkinSlider(t);
        }

        private void SetSkinSlider(ScrollbarSkinType scrollbarSkinType)
        {
            ScrollbarSkin skin = null;
            if (skin == null && M.UI.gameSkin != null)
                skin = M.UI.gameSkin.GetScrollbarkin(scrollbarSkinType, true);
            if (skin == null)
                return;

            skin.LoadImagesFromTemplate(_scrollbar);
        }
    }
}
