using System.Collections;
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
    
    /// <summary>
    /// Plays the cutscenes in turn; after the last the credits end.
    /// </summary>
    private void PlayCutscene()
    {
        if (_cutsceneID < cutscenes.Length)
        {
            cutscenes[_cutsceneID].Play(OnCutsceneEnd);
        }
        else
        {
            StartCoroutine(EndCredits());
        }
    }

    private void OnCutsceneEnd()
    {
        _cutsceneID++;
        PlayCutscene();
    }

    /// <summary>
    /// The content goes on from the next frame, once the credits have been shown.
    /// </summary>
    private IEnumerator EndCredits()
    {
        yield return null;
        M.MM.PlayContentAfterCredits();
    }
}
