/*
 * Holds the background, mask and heart transforms of a bubble heart. Init caches their
 * RectTransforms and RawImages so other code can use them without further lookups.
 */
using UnityEngine;
using UnityEngine.UI;

public class BubbleHeartContainer : MonoBehaviour
{
    public Transform backgroundTransform;
    public Transform maskTransform;
    public Transform heartTransform;

    [HideInInspector]
    public RectTransform rectTransform;
    [HideInInspector]
    public RectTransform backgroundRectTransform;
    [HideInInspector]
    public RectTransform maskRectTransform;
    [HideInInspector]
    public RectTransform heartRectTransform;

    [HideInInspector]
    public RawImage backgroundRawImage;
    [HideInInspector]
    public RawImage heartRawImage;

    public Transform CachedTransform { get; private set; }

    /// <summary>
    /// Must run before the hidden fields are read, since they stay unset until this runs.
    /// </summary>
    public void Init()
    {
        CachedTransform = transform;
        rectTransform = GetComponent<RectTransform>();
        backgroundRectTransform = backgroundTransform.GetComponent<RectTransform>();
        maskRectTransform = maskTransform.GetComponent<RectTransform>();
        heartRectTransform = heartTransform.GetComponent<RectTransform>();

        backgroundRawImage = backgroundTransform.GetComponent<RawImage>();
        heartRawImage = heartTransform.GetComponent<RawImage>();
    }
}
