// Stand-in for UnityEngine.UI.Image and RawImage: they hold their sprite or texture and fill
// settings. Nothing is drawn.
namespace UnityEngine.UI
{
    /// <summary>
    /// Without a sprite or texture, both mainTexture getters return the white texture, where
    /// Unity's Image and RawImage first return their material's main texture.
    /// </summary>
    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Filled = 3
        }

        public enum FillMethod
        {
            Horizontal = 0,
            Radial360 = 4
        }

        private FillMethod m_FillMethod = FillMethod.Radial360;
        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public bool preserveAspect { get; set; }
        public bool fillClockwise { get; set; } = true;
        public int fillOrigin { get; set; }

        /// <summary>
        /// A new fill method starts from its first origin.
        /// </summary>
        public FillMethod fillMethod
        {
            get { return m_FillMethod; }
            set
            {
                if (m_FillMethod != value)
                {
                    m_FillMethod = value;
                    fillOrigin = 0;
                }
            }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        public override Texture mainTexture
        {
            get { return sprite == null ? base.mainTexture : sprite.texture; }
        }

        /// <summary>
        /// Unity divides these sprite sizes, and SetNativeSize's, by pixelsPerUnit; this stub uses
        /// the raw pixel sizes.
        /// </summary>
        public virtual float preferredWidth
        {
            get { return sprite == null ? 0f : sprite.rect.width; }
        }

        public virtual float preferredHeight
        {
            get { return sprite == null ? 0f : sprite.rect.height; }
        }

        /// <summary>
        /// Sizes the rect to the sprite's pixel size.
        /// </summary>
        public override void SetNativeSize()
        {
            if (sprite != null)
            {
                rectTransform.anchorMax = rectTransform.anchorMin;
                rectTransform.sizeDelta = sprite.rect.size;
            }
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }

        public override Texture mainTexture
        {
            get { return texture == null ? base.mainTexture : texture; }
        }
    }
}
