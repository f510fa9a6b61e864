using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Handling of the background animations showed up for the main/level/cutscene pages
/// </summary>
public class MenuBackground : MonoBehaviour
{
    public MainManager.ContentType contentType;
    public Animator transitionAnimator;

    /// <summary>
    /// Add to UserInterfaceManager.contentBackgrounds loaded backgrounds dictionary
    /// </summary>
    void Start()
    {
        // A background scene loaded without the main manager reloads scene 0 so the managers
        // exist.
        if (M.MM == null)
        {
            SceneManager.LoadScene(0);
            return;
        }
        M.UI.AddBackground(contentType, this);
        // Hidden after registering; the UI manager shows it when its content type is needed.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Script initialisation
    /// </summary>
    public virtual void Init(MainManager.ContentType sourceContent)
    {
        MainMenu menu = FindObjectOfType<MainMenu>();
        // The scale trigger fires only while the main menu is active, i.e. when coming from it.
        if (menu != null && menu.gameObject.activeSelf)
        {
            if (transitionAnimator != null)
            {
                transitionAnimator.SetTrigger("set_scale");
            }
        }
    }
}
