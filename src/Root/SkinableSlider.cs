/*
 * Skins a slider once the UI manager exists and is initialized, and reskins it on every content
 * load. OnEnable, or Update on later frames if the UI was not ready, subscribes OnContentLoaded
 * and calls UIGameSkin. UIGameSkin caches the game skin's slider skin for skinType, or an empty
 * SliderSkin, and sets _skinned, so later frames return early. UISkin picks the location skin when
 * it has one for skinType and otherwise the cached skin.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Root
{
    public class SkinableSlider : Slider
    {
        private bool _skinned;
        private SliderSkin _sliderSkin;
        public SliderSkinType skinType;
        protected override void OnEnable()
        {
            base.OnEnable();
            // Also tolerates a missing UI manager, unlike the other skinnable widgets.
            if (!Application.isPlaying || M.UI == null || !M.UI.Initialized || _skinned)
                return;
            M.EM.ContentLoaded += OnContentLoaded;
            UIGameSkin();
        }
        public virtual void UISkin()
        {
            SliderSkin skin = null;
            if (M.UI != null && M.UI.locationSkin != null)
                skin = M.UI.locationSkin.GetSliderSkin(skinType, false);
            if (skin == null)
                skin = _sliderSkin;
            // The cached skin is null only before UIGameSkin has run, so this check covers a call
            // to this public method made that early.
            if (skin != null)
                UISkin(skin);
        }
        public virtual void UIGameSkin()
        {
            // Reset first, so a failed lookup leaves no skin from an earlier call.
            _sliderSkin = null;
            if (M.UI.gameSkin != null)
                _sliderSkin = M.UI.gameSkin.GetSliderSkin(skinType, false);
            if (_sliderSkin == null)
                _sliderSkin = new SliderSkin();
            else UISkin(_sliderSkin);
            // The cached skin always applies slider type parameters, including a fresh empty one.
            if (!_sliderSkin.changeSliderType)
                _sliderSkin.changeSliderType = true;
            _skinned = true;
        }
        protected override void OnDestroy()
        {
            if (M.EM != null) M.EM.ContentLoaded -= OnContentLoaded;
        }
        protected new void Update()
        {
            if (!Application.isPlaying || M.UI == null || !M.UI.Initialized || _skinned)
                return;
            // Subscribes once, before _skinned is set; the subscription is removed in OnDestroy.
            M.EM.ContentLoaded += OnContentLoaded;
            UIGameSkin();
        }
        private void OnContentLoaded(MainManager.ContentType type, MainManager.ContentType sourceType, string level)
        {
            UISkin();
        }
    }
}
