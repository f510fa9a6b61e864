/*
 * Captures the sprites of this object's direct children, in child order, into animation frame
 * lists held by the game skin, one list per listed animation skin type, then hides the template
 * object.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Root
{
    public class AnimationSkinTemplate:SkinTemplate
    {
        public AnimationSkinType[] animationSkinTypes;
        private List<Image> _images = new List<Image>();
        public override void Init()
        {
            if (animationSkinTypes == null)
                return;
            // A child without an Image still gets a slot, so list index i matches child i.
            foreach(Transform ch in transform)
            {
                _images.Add(ch.GetComponent<Image>());
            }
            base.Init();
            foreach (AnimationSkinType t in animationSkinTypes) SetSkinImages(t);
        }
        private void SetSkinImages(AnimationSkinType animationSkinType)
        {
            List<Sprite> skin = null;
            if (skin == null&&M.UI.gameSkin!=null)
                skin = M.UI.gameSkin.GetAnimationSkin(animationSkinType, true);
            if (skin == null)
                return;
            // The returned list is cleared and refilled in place; e.g. children A, B (no Image), C
            // give [A's sprite, null, C's sprite].
            skin.Clear();
            foreach (Image img in _images)
            {
                if (img != null)
                {
                    skin.Add(img.sprite);
                }
                else
                {
                    skin.Add(null);
                }
            }
        }
    }
}
