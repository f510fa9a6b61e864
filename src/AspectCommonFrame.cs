using UnityEngine;

/// <summary>
/// Debug frame (key C) over the part of the screen that every supported aspect ratio shows.
/// </summary>
public class AspectCommonFrame : MonoBehaviour
{
    public void ToggleDisplay()
    {
        gameObject.SetActive(!gameObject.activeSelf);
    }
}
