/*
 * Extends the UI scrollbar with references to its background and handle images, and applies the
 * matching ImageSkins from a ScrollbarSkin to whichever of the two are assigned.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Root
{
    public class Scrollbar : UnityEngine.UI.Scrollbar
    {
        public Image background;
        public Image handle;
        public virtual void UISkin(ScrollbarSkin skin)
        {
            if (background != null)
            {
                background.UISkin(skin.background);
            }
            if (handle != null)
            {
                handle.UISkin(skin.handle);
            }
        }
    }
}
