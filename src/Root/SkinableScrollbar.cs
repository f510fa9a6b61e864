/*
 * Skins a scrollbar once the UI manager is initialized, then reskins it on every content load.
 * OnEnable, or Update on later frames if the UI was not ready, subscribes OnContentLoaded and
 * calls UIGameSkin. UIGameSkin caches the game skin's scrollbar skin for skinType, or an empty
 * one, and sets _skinned so neither entry point runs again. UISkin prefers the location skin and
 * otherwise uses that cached skin.
 */
using UnityEngine;

namespace Root
{
    public class SkinableScrollbar : Scrollbar
    {
        private bool _skinned;
        private ScrollbarSkin _scrollbarSkin;
        public ScrollbarSkinType skinType;
        protected override void OnEnable()
        {
            base.OnEnable();
            if (!Application.isPlaying || !M.UI.Initialized || _skinned)
                return;
            M.EM.ContentLoaded += OnContentLoaded;
            UIGameSkin();
        }
        /// <summary>
        /// The chosen skin is resolved and applied.
        /// </summary>
        public virtual void UISkin()
        {
            ScrollbarSkin skin = null;
            if (M.UI!=null&&M.UI.locationSkin != null)
                skin = M.UI.locationSkin.GetScrollbarkin(skinType, false);
            if (skin == null)
                skin = _scrollbarSkin;
            // The cached skin is null only before UIGameSkin has run, so this check covers a call
            // made that early.
            if (skin != null)
                UISkin(skin);
        }
        public virtual void UIGameSkin()
        {
            // Reset first, so a failed lookup leaves no skin from an earlier call.
            _scrollbarSkin = null;
            if (M.UI.gameSkin != null)
                _scrollbarSkin = M.UI.gameSkin.GetScrollbarkin(skinType, false);
            // Falls back to an empty skin, which records that skinning has been attempted.
            if (_scrollbarSkin == null)
                _scrollbarSkin = new ScrollbarSkin();
            else UISkin(_scrollbarSkin);
            _skinned = true;
        }

        protected override void OnDestroy()
        {
            if(M.EM!=null) M.EM.ContentLoaded -= OnContentLoaded;
        }

        protected new void Update()
        {
            if (!Application.isPlaying || !M.UI.Initialized || _skinned)
                return;
            // Paired with the unsubscribe in OnDestroy.
            M.EM.ContentLoaded += OnContentLoaded;
            UIGameSkin();
        }

        private void OnContentLoaded(MainManager.ContentType type, MainManager.ContentType sourceType, string level)
        {
            UISkin();
        }
    }
}
