using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug panel (key D, or a three-finger touch) with DebugManager's general helpers. "Complete
/// levels" completes the profile's levels up to the one named, or numbered, in targetLevelName.
/// </summary>
public class CommonDebugPanel : MonoBehaviour
{
    // Root's input field tells InputManager it is being typed in, which keeps the debug shortcuts
    // off meanwhile.
    public Root.InputField targetLevelName;
    public Button completeLevelsButton;
    public Button completeLevelButton;
    public Button autoplayButton;
    public Button sceneFrameButton;
    public Button aspectFrameButton;
    public Button continueOnRestartButton;
    public Button onlineModeButton;

    public void Init()
    {
        completeLevelsButton.onClick.AddListener(() => M.DM.CompleteLevels());
        completeLevelButton.onClick.AddListener(() => M.DM.CompleteLevel());
        autoplayButton.onClick.AddListener(() => M.DM.ToggleAutoplay());
        sceneFrameButton.onClick.AddListener(() => M.DM.ToggleSceneFrame());
        aspectFrameButton.onClick.AddListener(() => M.DM.ToggleAspectCommonFrame());
        continueOnRestartButton.onClick.AddListener(() => M.DM.SwitchContinueOnRestart());
        onlineModeButton.onClick.AddListener(() => M.DM.ToggleOnlineMode(onlineModeButton));
        M.DM.UpdateOnlineToggleLabel(onlineModeButton);
    }
}
