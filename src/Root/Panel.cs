/*
 * Applies a PanelSkin to a panel's background, frame and text; parts that are not assigned are
 * skipped.
 */
using UnityEngine;
namespace Root
{
    public class Panel:MonoBehaviour
    {
        public Image background;
        public Image frame;
        public Text text;
        public virtual void UISkin(PanelSkin skin)
        {
            // Unity's overloaded equality makes this true once the component is destroyed, so late
            // calls do nothing.
            if (this == null)
                return;
            if (skin == null)
                return;
            if (background != null) SetElementSkin(background,skin.backgroundImageSettings);
            if (frame != null) SetElementSkin(frame, skin.frameSettings);
            if (skin.buttonText != null && text != null)
            {
                text.UISkin(skin.buttonText);
            }
        }
        private void SetElementSkin(Image img,PanelSkin.PanelImageSettings settings)
        {
            if (settings.changeSprite)
            {
                img.sprite = settings.sprite;
                img.type = settings.spriteType;
            }
            if (settings.changeColor) img.color = settings.color;
            // An image left without a sprite is hidden; e.g. a skin with changeSprite set and a
            // null sprite switches that part off.
            img.gameObject.SetActive(img.sprite != null);
        }
    }
}
