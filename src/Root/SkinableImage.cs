/*
 * An Image that applies its game ImageSkin once M.UI is initialized, from OnEnable or the next
 * Update, and caches it. On each ContentLoaded event it prefers a location skin for imageSkinType
 * and falls back to the cached one.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Root
{
    public class SkinableImage : Image
    {
        private ImageSkin _baseSkin;
        private bool _skinned;
        public ImageSkinType imageSkinType;
        protected override void OnEnable()
        {
            base.OnEnable();
            if (!Application.isPlaying || !M.UI.Initialized || _skinned)
                return;
            M.EM.ContentLoaded += OnContentLoaded;
            UIGameSkin();
        }
        public virtual void UIGameSkin()
        {
            if (M.UI.gameSkin != null) _baseSkin = M.UI.gameSkin.GetImageSkin(imageSkinType, false);
            if (_baseSkin != null) UISkin(_baseSkin);
            // Set even when no skin was found, so the subscription and lookup happen once;
            // _baseSkin may then stay null and serve as the fallback.
            _skinned = true;
        }
        public void UISkin()
        {
            ImageSkin skin = null;
            if (M.UI.locationSkin != null) skin = M.UI.locationSkin.GetImageSkin(imageSkinType, false);
            if (skin == null) skin = _baseSkin;
            UISkin(skin);
        }

        protected override void OnDestroy()
        {
            // Removes the ContentLoaded handler so the event no longer calls into this image.
            if (M.EM) M.EM.ContentLoaded -= OnContentLoaded;
        }
        protected new void Update()
        {
            if (!Application.isPlaying || !M.UI.Initialized || _skinned)
                return;
            M.EM.ContentLoaded += OnContentLoaded;
            UIGameSkin();
        }
        private void OnContentLoaded(MainManager.ContentType type, MainManager.ContentType sourceType, string level)
        {
            UISkin();
        }
    }
}
