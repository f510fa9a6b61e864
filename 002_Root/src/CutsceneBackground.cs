using UnityEngine;

/// <summary>
/// Handling of the Cutscene background: displaying, animating and playing sounds
/// </summary>
public class CutsceneBackground : MenuBackground
{
    public Cutscene[] cutscenes;

    private int _cutsceneID;
    
    /// <summary>
    /// Script initialisation
    /// </summary>
    public override void Init(MainManager.ContentType sourceContent)
    {
        base.Init(sourceContent);
        // Cutscenes always start from the first one.
        _cutsceneID = 0;
        PlayCutscene();
    }
    
    private void PlayCutscene()
    {

    }
}
