/*
 * Keeps the map's background environment in step with the player's progress and cross-fades
 * between environments when it changes. Init opens the environment popup and initialises the
 * location group. It makes the default environment current if none is recorded, then initialises
 * every environment with the fade time and whether it is the current one. It then picks a target
 * environment and chapter from the level sheet and shows it instantly. ChangeEnvironment records
 * the shown environment in M.UI.mapMenu.currentEnviroName, which later calls compare against.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using Spine.Unity;

/// <summary>
/// Managing environments changes on the map
/// </summary>
public class LevelMenuBackground : MenuBackground
{
    #region params
    public GroupLocationLevelMenu groupLocationLevelMenu;
    public float enviroFadeTime = 10f;
    public LevelMenuEnvironment[] enviros;
    public LevelMenuEnvironment defaultEnviro;

    private Coroutine currentFadeoutCoroutine;
    private Coroutine currentFadeinCoroutine;
    private LevelMenuEnvironment newEnviro;
    #endregion

    #region init
    /// <summary>
    /// Script initialisation
    /// </summary>
    public override void Init(MainManager.ContentType sourceContent)
    {
        base.Init(sourceContent);
        M.UI.enviroPopup.Open();
        if (groupLocationLevelMenu != null)
        {
            groupLocationLevelMenu.Init(sourceContent);
        }

        // The name lives on the map menu, so it survives between Init calls; while unset, the
        // default environment counts as current.
        if (M.UI.mapMenu.currentEnviroName == null)
        {
            M.UI.mapMenu.currentEnviroName = defaultEnviro.name;
        }
        foreach (LevelMenuEnvironment enviro in enviros)
        {
            enviro.Init(enviroFadeTime, enviro.name == M.UI.mapMenu.currentEnviroName);
        }
        string nextLevel = M.PP.GetCurrentLevel();
        string enviroName = "";
        string chapterName = "";

        // After gameplay, the environment following the played level is shown; otherwise, the one
        // preceding the player's current level.
        if (sourceContent == MainManager.ContentType.GamePlay)
        {
            if (M.MM.LevelSheet.rows.ContainsKey(M.LM.LevelID))
            {
                enviroName = M.MM.LevelSheet.rows[M.LM.LevelID].enviroAfter;
                chapterName = M.MM.LevelSheet.rows[M.LM.LevelID].chapter;
            }
            // An empty name falls through to the default environment in GetEnvironment.
            ChangeEnvironment(enviroName, chapterName, true);
        }
        else
        {
            if (M.MM.LevelSheet.rows.ContainsKey(nextLevel))
            {
                enviroName = M.MM.LevelSheet.rows[nextLevel].enviroBefore;
                chapterName = M.MM.LevelSheet.rows[nextLevel].chapter;
            }
            else
            {
                // Relies on the last level having a sheet row, since this lookup is not guarded.
                enviroName = defaultEnviro.name;
                chapterName = M.MM.LevelSheet.rows[M.PP.GetLastLevel()].chapter;
            }
            // Both branches pass instant as true, so opening the map never animates the change.
            ChangeEnvironment(enviroName, chapterName, true);
        }
    }
    
    /// <summary>
    /// Search for environment by name
    /// </summary>
    /// <param name="enviroName">Environment name</param>
    /// <returns></returns>
    private LevelMenuEnvironment GetEnvironment(string enviroName)
    {
        foreach (LevelMenuEnvironment enviro in enviros)
        {
            if (enviro.name == enviroName)
            {
                return enviro;
            }
        }
        // Unknown or empty names fall back to the default environment.
        M.DM.LogWarning("Enviro not found: " + enviroName);
        return defaultEnviro;
    }
    #endregion

    #region changeImage
    /// <summary>
    /// Changing environment shown in background
    /// </summary>
    /// <param name="enviroName">Name of the target background environment</param>
    public void ChangeEnvironment(string enviroName, string chapterName, bool instant)
    {
        if (!C.IF_SHOW_ENVIRONMENT)
        {
            M.UI.enviroPopup.gameObject.SetActive(false);
            return;
        }

        newEnviro = GetEnvironment(enviroName);
        M.UI.enviroPopup.DisplayEnvironement(newEnviro, enviroFadeTime, chapterName, instant);

        // Only a real change cross-fades; running fades are stopped first so they cannot overlap
        // the new ones.
        if (newEnviro.name != M.UI.mapMenu.currentEnviroName)
        {
            StopCurrentEnvironmentChange();
            LevelMenuEnvironment currentEnviro = M.UI.mapMenu.GetCurrentEnviro();

            if (currentEnviro != null)
            {
                // The current environment is found by GameObject name and may be null, in which
                // case there is no fade-out.
                currentFadeoutCoroutine = StartCoroutine(currentEnviro.Fade(false, instant));
            }

            currentFadeinCoroutine = StartCoroutine(newEnviro.Fade(true, instant));
            M.UI.mapMenu.currentEnviroName = newEnviro.name;
        }
        else
        {
            // Same environment: it is faded in instantly again and not tracked, so a later stop
            // does not cancel it.
            StartCoroutine(newEnviro.Fade(true, true));
        }
    }

    /// <summary>
    /// Clearing the handles keeps already-stopped coroutines from being stopped again.
    /// </summary>
    private void StopCurrentEnvironmentChange()
    {
        if (currentFadeoutCoroutine != null)
        {
            StopCoroutine(currentFadeoutCoroutine);
            currentFadeoutCoroutine = null;
        }
        if (currentFadeinCoroutine != null)
        {
            StopCoroutine(currentFadeinCoroutine);
            currentFadeinCoroutine = null;
        }
    }
    #endregion
}
