/*
 * Swaps an Image's sprite for the current language. As with the font handler, LateUpdate waits for
 * M.CFG.languageConfig before a single Init call, which caches components and the original sprite
 * and registers with M.LGM. ChangeSprite reads C.LANGUAGE itself and looks up a sprite for
 * spriteType, or defers to a SkinableImage when one is present.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageSpriteHandler : MonoBehaviour
{
    [SerializeField]
    private LanguageManager.LanguageSpriteType spriteType;

    private Sprite originalSprite;
    private Image image;
    private Root.SkinableImage skinableImage;
    private bool initialized;
    private bool languageChanged;

    private void Init()
    {
        skinableImage = GetComponent<Root.SkinableImage>();
        image = GetComponent<Image>();
        if (image != null)
        {
            originalSprite = image.sprite;
        }

        M.LGM.RegisterSpriteHandler(this);
        ChangeSprite();

        initialized = true;
    }

    public void ChangeSprite()
    {
        if (skinableImage == null)
        {
            Sprite sprite = M.LGM.GetSpriteByType(spriteType, C.LANGUAGE);

            if (image != null)
            {
                // A null lookup falls back to the recorded original sprite; with neither, the
                // image is left as it is.
                if (sprite != null)
                    image.sprite = sprite;
                else if (originalSprite != null)
                    image.sprite = originalSprite;
            }
        }
        else
        {
            SkinSprite();
        }
    }

    void SkinSprite()
    {
        if (skinableImage != null)
            skinableImage.UIGameSkin();
    }

    // Last update to avoid all language loaded action
    void LateUpdate()
    {
        if (!initialized)
            if (M.CFG.languageConfig != null)
                Init();
    }
}
