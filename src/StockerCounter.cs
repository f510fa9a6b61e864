using UnityEngine;

/// <summary>
/// This class contains gameobjects, which are used for displaying current
/// ingredient number.
/// </summary>
public class StockerCounter : MonoBehaviour
{
    /// <summary>
    /// Path to directory in which stocker counter sprites are located.
    /// </summary>
    private readonly string UI_TEXTURE_DIRECTORY = "Art/UI/";

    /// <summary>
    /// texture assigned to this counter
    /// </summary>
    public Texture2D counterTexture;

    /// <summary>
    /// images representing current ingredient value
    /// </summary>
    public GameObject[] images;

    /// <summary>
    /// list of sprites used for displaying ingredient value
    /// </summary>
    private Sprite[] _counterSprites;

    /// <summary>
    /// sprite assigned to this counter
    /// </summary>
    private SpriteRenderer _spriteRenderer;

    /// <summary>
    /// gets sprites and count image
    /// </summary>
    public void Init()
    {
        // The sprites are indexed by count. A count with no matching sprite leaves the previous
        // sprite in place.
        _counterSprites = M.UI.stockerCounterSprites.ToArray();
        _spriteRenderer = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Updates ingredient value display
    /// </summary>
    /// <param name="count">ingredient value to display</param>
    public void Refresh(int count)
    {
        // display counter as number
        if (_spriteRenderer != null && _counterSprites != null && count >= 0 && _counterSprites.Length > count)
        {
            _spriteRenderer.sprite = _counterSprites[count];
        }

        // display counter as series of images
        if (count >= images.Length) count = images.Length - 1;
        for (int i = images.Length - 1; i >= 0; i--)
        {
            if (i == count)
            {
                if (images[i] == null)
                {
                    count--;
                    continue;
                }
                images[i].SetActive(true);
                continue;
            }
            if (images[i] != null) images[i].SetActive(false);
        }
    }

    /// <summary>
    /// Checks if this counter shows its value as set of images
    /// </summary>
    /// <returns>true - counter shows value as series of images</returns>
    public bool IfShowsImages()
    {
        for (int i = 0; i < images.Length; i++)
        {
            // Any single non-null entry makes the counter count as image-based.
            if (images[i] != null) return true;
        }
        return false;
    }
}
