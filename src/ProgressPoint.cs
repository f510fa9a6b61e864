/*
 * Fills a progress value from 0 to 1 while an operative works on it, mirrors it on a slider, and
 * steps an optional Stageable through its stages at evenly spaced thresholds. Interact starts the
 * Interaction coroutine, which runs each frame until progress reaches 1 or the operative gets any
 * scheduled target, then calls onFinish. Progress is kept between visits, so a later visit resumes
 * where work stopped. At full progress the bar hides, completion is reported, and the Stageable
 * jumps to its last stage. Show toggles the object and, when shown, pops an exclamation bubble
 * after a delay; the next Interact hides that bubble.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ProgressPoint : OperativeTarget
{
    /// <summary>
    /// Clamped to the range 0 to 1 and carried across interactions.
    /// </summary>
    private float progress = 0f;
    public float progressSpeed = 0.1f;
    public Slider progressBar;
    public Sprite completedSprite;
    public string completedAnimation;
    private int _currentStageIndex = 0;
    private Actor _actor;
    private BubbleSpeaker _bubbleSpeaker;
    private Bubble _bubble;

    /// <summary>
    /// Must run before Interact or Show(true): it caches the BubbleSpeaker, Actor and Stageable
    /// that later calls read.
    /// </summary>
    public void Init()
    {
        progressBar.value = 0f;
        Show(false);
        progressBar.gameObject.SetActive(false);
        _bubbleSpeaker = GetComponent<BubbleSpeaker>();

        _actor = GetComponent<Actor>();
        if (_actor != null)
        {
            _actor.Init();
        }

        _stageable = GetComponent<Stageable>();
        if (_stageable != null)
        {
            _stageable.Init();
        }

        _currentStageIndex = 0;
    }

    public override void Interact(PathWalker walker, System.Action onFinish)
    {
        if (_bubble != null)
        {
            _bubble.HideBubble();
            _bubble = null;
        }

        Operative op = walker.GetComponent<Operative>();
        if (!op.HasTargetInSchedule(this))
        {
            StopBlinking();
        }

        // A visit while a coroutine is already running, or after completion, finishes at once, so
        // two Interaction coroutines never run together.
        if (_working || progress >= 1f)
        {
            onFinish();
            return;
        }

        progressBar.gameObject.SetActive(true);

        Mechanics mechanics = GetComponent<Mechanics>();
        // Stored so OnActionEnd is called only when the action start succeeded.
        _actionStarted = mechanics.TryActionStart(op);

        if (interactionAnimation != "") 
        {
            PlayInteractionAnimation(walker, interactionAnimation);
        }
        else
        {
            PlayInteractionAnimation(walker, "work");
        }

        StartCoroutine(Interaction(op, onFinish, mechanics));
    }

    public override IEnumerator Interaction(Operative operative, System.Action onFinish, Mechanics mechanics)
    {
        _working = true;

        // stages
        float stageThresholdInterval = 1f;

        // The first and last stages are left out of the spacing. For example, 5 stages give an
        // interval of 1/3 and thresholds 0, 1/3, 2/3 and 1. The stage index goes 0 to 3 during
        // work, and OnFullProgress sets stage 4. With 2 or fewer stages the interval is 1, so only
        // the first threshold is ever passed.
        if (_stageable != null && _stageable.stages.Count > 2)
        {
            stageThresholdInterval = 1f / (_stageable.stages.Count - 2);
        }

        float nextStageThreshold = stageThresholdInterval * _currentStageIndex;

        // On the first visit progress 0 meets threshold 0, so the Stageable advances as soon as
        // work begins.
        if (progress >= nextStageThreshold)
        {
            if (_stageable != null)
            {
                _stageable.Interact();
                _currentStageIndex++;
                nextStageThreshold = stageThresholdInterval * _currentStageIndex;
            }
        }

        // Work pauses as soon as the operative has anything in its schedule, which lets a new
        // order interrupt; progress is not lost.
        while (progress < 1f && !operative.HasyAnyTargetInSchedule())
        {
            // increase progress
            progress = Mathf.Clamp(progress + Time.deltaTime * progressSpeed, 0f, 1f);
            progressBar.value = progress;

            M.EM.OnProgressPointValueChange(this);

            if (progress > nextStageThreshold && _stageable != null)
            {
                _stageable.Interact();
                _currentStageIndex++;
                nextStageThreshold = stageThresholdInterval * _currentStageIndex;
            }

            yield return null;
        }

        _working = false;

        if (_actionStarted)
        {
            mechanics.OnActionEnd(operative);
        }

        // The walker is released before completion is handled, so OnFullProgress runs after
        // onFinish.
        onFinish();

        if (progress >= 1f)
        {
            OnFullProgress();
        }
    }

    private void OnFullProgress()
    {
        progressBar.gameObject.SetActive(false);

        M.EM.OnProgressPointComplete(this);

        if (_stageable != null)
        {
            _stageable.SetStage(_stageable.stages.Count - 1);
        }
    }

    public void Show(bool show)
    {
        gameObject.SetActive(show);

        if (show)
        {
            StartCoroutine(showBubble());
        }
    }

    IEnumerator showBubble ()
    {
        // _bubbleSpeaker is set by Init; without one no bubble is shown.
        yield return new WaitForSeconds(1.1f);

        if (_bubbleSpeaker != null)
        {
            _bubble = M.UI.bubbleCanvas.ShowBubble(_bubbleSpeaker, M.UI.exclamationMark, Bubble.BubbleType.Simple, Bubble.TipType.Simple, false, false);
        }
    }
}
