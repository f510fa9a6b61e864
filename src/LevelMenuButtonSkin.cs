/*
 * Skins a level-menu button by looking up, for a button type and state, a sprite and a color for
 * each of six image layers and a text skin type through M.UI. SetButtonState drives the work: it
 * calls SetImageFromArray once per layer with a fixed element name, then restyles the text.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelMenuButtonSkin : MonoBehaviour
{
    public Image background;
    public Image frame;
    public Image shadow;
    public Image shine;
    public Image highlight;
    public Image icon;
    public Root.SkinableText text;

    public void SetImageFromArray(string buttonType, string buttonElement, string buttonState, Image img)
    {
        bool replaceSprite;
        bool replaceColor;
        // Each lookup reports through its out flag whether its result should be applied. When a
        // flag is false, the image keeps its current sprite or color.
        Sprite sprite = M.UI.GetButtonSprites(buttonType, buttonElement, buttonState, out replaceSprite);
        Color buttonColors = M.UI.GetButtonColors(buttonType, buttonElement, buttonState, out replaceColor);
        if (img != null)
        {
            if (replaceColor)
            {
                img.color = buttonColors;
            }
            if (replaceSprite)
            {
                img.sprite = sprite;
            }
            img.SetNativeSize();
            // A layer left without a sprite is disabled rather than drawn empty.
            img.enabled = img.sprite != null;
        }
    }

    public void SetButtonState(string type, string state)
    {
        SetImageFromArray(type, "Background", state, background);
        SetImageFromArray(type, "Frame", state, frame);
        SetImageFromArray(type, "Shadow", state, shadow);
        SetImageFromArray(type, "Shine", state, shine);
        SetImageFromArray(type, "Highlight", state, highlight);
        SetImageFromArray(type, "Icon", state, icon);

        // The text skin key joins the type, "Text" and the state, so type "Play" with state
        // "Pressed" gives "PlayTextPressed".
        var textSkinType = M.UI.GetTextSkinType(type + "Text" + state);
        if (text != null)
        {
            text.skinType = textSkinType;
            text.UIGameSkin();
        }
    }
}
