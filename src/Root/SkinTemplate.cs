/*
 * Base for scene skin templates: Init hides the template object, and Refresh does nothing unless a
 * subclass overrides it.
 */
using UnityEngine;

namespace Root
{
    public class SkinTemplate : MonoBehaviour
    {
        public virtual void Init()
        {
            gameObject.SetActive(false);
        }
        public virtual void Refresh()
        {
        }
    }
}
