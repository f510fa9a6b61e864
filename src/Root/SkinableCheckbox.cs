/*
 * A checkbox that skins itself once M.UI is initialized, either on enable or on the first Update
 * after that. It fetches and applies its game skin and subscribes to ContentLoaded. Each content
 * load then reapplies a location skin if one matches skinType, and otherwise the cached game skin.
 * _skinned limits this setup to one run per instance.
 */
using UnityEngine;

namespace Root
{
    public class SkinableCheckbox : Checkbox
    {
        private bool _skinned;
        private CheckboxSkin _checkboxSkin;
        public CheckboxSkinType skinType;

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!Application.isPlaying || !M.UI.Initialized || _skinned)
                return;
            M.EM.ContentLoaded += OnContentLoaded;
            UIGameSkin();
        }
        public virtual void UISkin()
        {
            CheckboxSkin skin = null;
            if (M.UI.locationSkin != null)
                skin = M.UI.locationSkin.GetCheckboxSkin(skinType, false);
            if (skin == null)
                skin = _checkboxSkin;
            UISkin(skin);
        }
        public virtual void UIGameSkin()
        {
            _checkboxSkin = null;
            if (M.UI.gameSkin != null)
                _checkboxSkin = M.UI.gameSkin.GetCheckboxSkin(skinType, false);
            // An empty skin is cached when none is found, so later UISkin calls have a non-null
            // fallback; that empty skin is not applied now.
            if (_checkboxSkin == null)
                _checkboxSkin = new CheckboxSkin();
            else UISkin(_checkboxSkin);
            _skinned = true;
        }

        protected new void Update()
        {
            if (!Application.isPlaying || !M.UI.Initialized || _skinned)
                return;
            M.EM.ContentLoaded += OnContentLoaded;
            UIGameSkin();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (M.EM != null) M.EM.ContentLoaded -= OnContentLoaded;
        }

        private void OnContentLoaded(MainManager.ContentType type, MainManager.ContentType sourceType, string level)
        {
            UISkin();
        }
    }
}
