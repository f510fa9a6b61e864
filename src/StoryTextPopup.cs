/*
 * Popup that writes the given text into its header and then opens through the base Open.
 */
using UnityEngine;
using UnityEngine.UI;
using Root;

public class StoryTextPopup : Popup
{
    public void Open(string text)
    {
        header.text = text;
        Open();
    }
}
