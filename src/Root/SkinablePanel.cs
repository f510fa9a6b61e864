/*
 * A Panel that skins itself once M.UI is initialized, from OnEnable or the first Update
 * afterwards. It caches its game PanelSkin and subscribes to ContentLoaded, so each content load
 * reapplies a matching location skin, or else the cached one.
 */
using UnityEngine;

namespace Root
{
    public class SkinablePanel : Panel
    {
        private PanelSkin _panelSkin;
        public PanelSkinType skinType;
        private bool _skinned;

        protected void OnEnable()
        {
            if (!Application.isPlaying || !M.UI.Initialized || _skinned)
                return;
            M.EM.ContentLoaded += OnContentLoaded;
            UIGameSkin();
        }
        public virtual void UIGameSkin()
        {
            if (M.UI.gameSkin != null) _panelSkin = M.UI.gameSkin.GetPanelSkin(skinType, false);
            // With no skin found nothing is applied now; Panel.UISkin returns early if the null
            // cache is used later as the fallback.
            if (_panelSkin != null) UISkin(_panelSkin);
            _skinned = true;
        }
        public virtual void UISkin()
        {
            PanelSkin skin = null;
            if (M.UI.locationSkin != null) skin = M.UI.locationSkin.GetPanelSkin(skinType, false);
            if (skin == null) skin = _panelSkin;
            UISkin(skin);
        }
        protected new void Update()
        {
            if (!Application.isPlaying || !M.UI.Initialized || _skinned)
                return;
            M.EM.ContentLoaded += OnContentLoaded;
            UIGameSkin();
        }
        /// <summary>
        /// Drops the ContentLoaded handler that was added during setup.
        /// </summary>
        protected void OnDestroy()
        {
            if (M.EM != null) M.EM.ContentLoaded -= OnContentLoaded;
        }
        private void OnContentLoaded(MainManager.ContentType type, MainManager.ContentType sourceType, string level)
        {
            UISkin();
        }
    }
}
