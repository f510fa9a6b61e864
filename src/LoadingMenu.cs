/*
 * Loading screen that shows a Spine character with a random animation, a random localized hint,
 * and a progress bar that trails the real load progress. Callers push progress through
 * SetProgress, while LoadingProgressBarHandler, started by ResetProgressBar, eases the displayed
 * fill toward it each frame. When the bar is full, the handler clears its coroutine handle, which
 * LoadingBarInProgress reports. Init's guarded setup hides the visuals, which also restarts the
 * bar, and loads the character prefab so its skeleton data replaces the one on skeletonGraphic.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class LoadingMenu : Menu
{
    // UI
    public GameObject loadingVisuals;
    public Image progressBar;
    public SkeletonGraphic skeletonGraphic;

    private bool initialized = false;

    public Text loadingHint;
    public string[] genericLoadingScreenHints;

    // Properties
    private Coroutine progressBarCoroutine;
    private float actualProgress;
    /// <summary>
    /// Any running bar coroutine is stopped before a new one starts, so two coroutines never write
    /// the fill at once.
    /// </summary>
    public void ResetProgressBar()
    {
        if (progressBarCoroutine != null)
        {
            StopCoroutine(progressBarCoroutine);
            progressBarCoroutine = null;
        }

        actualProgress = 0f;
        progressBarCoroutine = StartCoroutine(LoadingProgressBarHandler());
    }

    /// <summary>
    /// Values above 1 are capped at 1. The default of -1 is passed through unchanged.
    /// </summary>
    public void SetProgress(float progress = -1f)
    {
        actualProgress = Mathf.Min(progress, 1f);
    }

    public bool LoadingBarInProgress => progressBarCoroutine != null;

    private IEnumerator LoadingProgressBarHandler()
    {
        float shownProgress = 0f;
        float t = 0f;
        float temp = 0f;
        actualProgress = 0f;

        // The bar starts empty on every restart, and the wait below holds it there until some
        // nonzero progress is reported.
        progressBar.fillAmount = shownProgress;

        // Wait for loading to reflect something
        yield return new WaitWhile(() => { return actualProgress == 0f; });

        while (shownProgress < 1.0F)
        {
            // Set progressBar properties accordingly
            if (actualProgress < 1f)// Advance smoothly in case actual progress is below max
            {
                // Below full, each frame closes the fraction deltaTime / LOADING_SCREEN_MIN_TIME
                // of the remaining gap, so the bar slows as it nears the real value. temp keeps
                // the last eased value.
                t = Time.deltaTime;
                shownProgress = Mathf.Lerp(shownProgress, actualProgress, t / C.LOADING_SCREEN_MIN_TIME);
                temp = shownProgress;// Store temporal for when progress is set to one
                t = 0f;
            }
            else// Complete as soon as load is done
            {
                // Once progress reaches 1, t accumulates from temp, so the bar reaches full
                // linearly in LOADING_SCREEN_MIN_TIME seconds. With a minimum time of 2 and temp
                // at 0.6, the bar shows 0.8 after one second. Lerp clamps at 1, which ends the
                // loop.
                t += Time.deltaTime;
                shownProgress = Mathf.Lerp(temp, actualProgress, t / C.LOADING_SCREEN_MIN_TIME);
            }

            SetLoadBarFill(shownProgress);

            yield return null;
        }

        //set progressBarCoroutine to null so we know we're done
        progressBarCoroutine = null;
    }

    private void SetLoadBarFill(float val)
    {
        // The fill maps 0–1 into 0.01–0.99, so the bar is never drawn fully empty or full; 0.5
        // stays 0.5.
        progressBar.fillAmount = Mathf.Lerp(0.01f, 0.99f, val);
    }

    public override void Init()
    {
        base.Init();

        // The guarded setup runs only on the first Init.
        if (!initialized)
        {
            initialized = true;
            base.Init();

            HideLoadingVisuals();
            StartCoroutine(LoadCharacterPrefab());
        }
    }

    private IEnumerator LoadCharacterPrefab()
    {
        GameObject loadingCharacterPrefab = null;
        // The callback fills the local once the yielded lookup finishes. A null prefab, or one
        // without a SkeletonGraphic, leaves the current skeleton in place.
        yield return M.MM.GetLoadingCharacterPrefab(result => { loadingCharacterPrefab = result; });

        if (loadingCharacterPrefab != null)
        {
            SkeletonGraphic characterSkeleton = loadingCharacterPrefab.GetComponent<SkeletonGraphic>();
            if (characterSkeleton != null)
            {
                skeletonGraphic.skeletonDataAsset = characterSkeleton.skeletonDataAsset;
                skeletonGraphic.Initialize(true);
            }
        }
    }

    public void HideLoadingVisuals()
    {
        SetVisualsVisibility(false);
        ResetProgress();
    }

    public void ShowLoadingVisuals()
    {
        SetRandomAnimation();
        SetVisualsVisibility(true);

        if (loadingHint != null)
        {
            loadingHint.text = GetRandomLoadingHint();
        }
    }

    public void ResetProgress()
    {
        SetProgress(0f);
        ResetProgressBar();
    }

    private void SetVisualsVisibility(bool visible)
    {
        loadingVisuals.SetActive(visible);
        skeletonGraphic.gameObject.SetActive(visible);
    }

    private void SetRandomAnimation()
    {
        string animationName = "";

        // Without skeleton data there are no animations to pick from, so the graphic is left
        // unchanged.
        if (skeletonGraphic.skeletonDataAsset == null)
        {
            return;
        }

        Spine.Animation[] animations = skeletonGraphic.SkeletonData.Animations.ToArray();
        int randomIndex = (int)Mathf.Floor(UnityEngine.Random.Range(0f, animations.Length));
        animationName = animations[randomIndex].Name;
        skeletonGraphic.Clear();
        skeletonGraphic.Initialize(true);
        // The chosen animation loops on track 0 and plays on unscaled time, so it keeps moving
        // while Time.timeScale is 0.
        skeletonGraphic.AnimationState.SetAnimation(0, animationName, true);
        skeletonGraphic.unscaledTime = true;
        skeletonGraphic.Update();
    }

    private string GetRandomLoadingHint()
    {
        // Generic hints come first, then project hints from the config. One entry is picked at
        // random and used as a localization key through M.LANG; 3 generic and 2 project hints give
        // indices 0 to 4. An empty combined list yields an empty string.
        string[] hints = new string[M.CFG.mainConfig.projectLoadingScreenHints.Length + genericLoadingScreenHints.Length];
        genericLoadingScreenHints.CopyTo(hints, 0);
        M.CFG.mainConfig.projectLoadingScreenHints.CopyTo(hints, genericLoadingScreenHints.Length);

        if (hints == null || hints.Length < 1)
        {
            return "";
        }

        int randomIndex = UnityEngine.Random.Range(0, hints.Length);
        return M.LANG[hints[randomIndex]];
    }
}
