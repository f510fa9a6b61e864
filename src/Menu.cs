using UnityEngine;

/// <summary>
/// Handling of specific application menus
/// </summary>
public class Menu : MonoBehaviour
{
    /// <summary>
    /// Initialisation
    /// </summary>
    public virtual void Init()
    {
        // Every menu recalculates the camera each time it is initialised.
        InitCamera();
    }

    /// <summary>
    /// Recalculating camera field of view
    /// </summary>
    protected virtual void InitCamera()
    {
        M.UI.cameraManager.InitMenuCalculation();
    }

    /// <summary>
    /// Enabling menu object
    /// </summary>
    public virtual void Enable()
    {
        gameObject.SetActive(true);
        // Init runs on every Enable, so overrides must be safe to repeat.
        Init();
    }

    /// <summary>
    /// Disabling menu object
    /// </summary>
    /// <param name="onFinish">Callback that should be called upon disabling</param>
    public virtual void Disable(System.Action onFinish = null)
    {
        // The callback runs right after deactivation, with no wait.
        gameObject.SetActive(false);
        if (onFinish != null)
        {
            onFinish();
        }
    }
}
