// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic: the base of the UI's visible
// components, holding their colour. Nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private static Texture2D s_WhiteTexture;

        private Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }

        /// <summary>
        /// The texture drawn with: a blank white one where the graphic has none of its own.
        /// </summary>
        public virtual Texture mainTexture
        {
            get
            {
                if (s_WhiteTexture == null)
                {
                    s_WhiteTexture = new Texture2D { name = "UnityWhite" };
                }
                return s_WhiteTexture;
            }
        }

        public virtual void SetNativeSize()
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
