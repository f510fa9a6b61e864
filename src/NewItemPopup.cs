using UnityEngine;

/// <summary>
/// Controls showup of popup, which do not have buttons, but disappear themselves. For example, achievements and collectibles.
/// </summary>
public class NewItemPopup : MonoBehaviour
{
    /// <summary>
    /// Presumably called by an animation event, because nothing in this file calls it; it destroys
    /// the whole popup object.
    /// </summary>
    private void OnShowAnimationEnd()
    {
        Destroy(this.gameObject);
    }
}
