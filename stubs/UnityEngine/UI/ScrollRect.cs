// Stand-in for UnityEngine.UI.ScrollRect: it holds the scrolling velocity; no content is moved,
// as nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public Vector2 velocity { get; set; }
    }
}
