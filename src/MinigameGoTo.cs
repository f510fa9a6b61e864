/*
 * Sends operatives to targets picked by button. Releasing a target's button makes the matching
 * operative walk there while it is locked. On arrival, OnReachTarget hides the button, records
 * progress, plays animations, can run a nested popup and a bubble, and then unlocks the operative.
 * The minigame finishes once every target is reached. A skip runs all targets at once and places
 * the operatives directly on them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MinigameGoTo : Minigame
{
    [System.Serializable]
    public class Target
    {
        public MinigameElementButton button;
        public OperativeTarget operativeTarget;
        public float onReachDelay = 0f;
        public string onReachAnimation = "ambient";
        public MinigamePopup minigamePopup;
        public string bubbleText;
    }

    public Target[] targets;
    public bool displayProgress = false;


    public bool useStorySpeed = true;
    public string movementAnimationName = "walk";
    public float movementSpeed = 2f;

    public string OnFinishAnimationName = "ambient";

    public bool failEnabled = true;
    
    private List<Target> _reachedTargets = new List<Target>();

    public override void OnButtonUp(MinigameElementButton button)
    {
        // Buttons that belong to no target are ignored.
        Target currentTarget = System.Array.Find(targets, t => t.button == button);
        if (currentTarget == null)
            return;
        OperativeTarget target = currentTarget.operativeTarget;

        // The operative is picked by using the target's role as an index into M.LM.operatives.
        Operative operative = M.LM.operatives[(int)target.operativeRole];
        // A locked operative ignores new clicks until OnReachTarget releases the lock at its end.
        if (!operative.targetLock)
        {
            operative.targetLock = true;
            // The animation string is built as name@spd:speed, e.g. "walk@spd:2" with the
            // defaults.
            operative.WalkTo(target, delegate {
                target.Interact(operative, delegate {
                    operative.Idle();
                });
                StartCoroutine(OnReachTarget(currentTarget));
            }, null, useStorySpeed, movementAnimationName + "@spd:" + movementSpeed);
        }
    }

    private IEnumerator OnReachTarget(Target target, bool skip = false)
    {
        if (target == null)
            yield return null;
            
        target.button.gameObject.SetActive(false);
        OperativeTarget operativeTarget = target.operativeTarget;
        Operative operative = M.LM.operatives[(int)operativeTarget.operativeRole];
        BubbleSpeaker bubble = operative.GetComponent<BubbleSpeaker>();

        // The progress bar shows reached targets over all targets, e.g. 1 of 4 gives 0.25.
        _reachedTargets.Add(target);
        if (displayProgress)
        {
            M.UI.gamePlayMenu.ingameBriefing.SetProgress((float)_reachedTargets.Count / targets.Length);    
        }
        Actor actor = operative.GetComponent<Actor>();
        bool negate;
        if (actor != null)
        {
            // The work direction picks the skeleton, and negate tells PlayAnimation whether to
            // mirror it.
            actor.PlayAnimation(actor.DirectionToSkeletonType(target.operativeTarget.workDirection, out negate), target.operativeTarget.interactionAnimation, true, negate);
        }

        yield return new WaitForSeconds(target.onReachDelay);
        if (actor != null)
        {
            actor.PlayAnimation(Actor.SkeletonType.Default, target.onReachAnimation, true);
        }

        if (target.minigamePopup != null)
        {
            target.minigamePopup.OnMinigameStart();
            // Waits until the nested popup hides itself, then one more frame.
            while (target.minigamePopup.gameObject.activeSelf)
                yield return null;
            yield return null;
        }

        // The bubble shows only for non-empty text. The wait below lasts while M.LM.storyBubble
        // holds.
        if (bubble != null && target.bubbleText != "")
            M.UI.bubbleCanvas.ShowStoryBubble(bubble, M.LANG[target.bubbleText], Bubble.BubbleType.Simple, Bubble.TipType.Simple);
        while (M.LM.storyBubble)
            yield return null;

        if (actor != null)
        {
            actor.PlayAnimation(Actor.SkeletonType.Default, OnFinishAnimationName, false);
        }

        // In skip mode the operative does not walk, so its movement stops and it is set onto the
        // target's node and position.
        if (skip)
        {
            var movement = operative.GetComponent<Movement>();
            if (movement != null)
            {
                movement.Stop();
            }
            operative.SetNodes(target.operativeTarget.node, target.operativeTarget.node);
            operative.transform.position = target.operativeTarget.transform.position;
        }

        operative.targetLock = false;
        // A skip has finished the minigame already.
        if (!skip)
            CheckMinigameFinish(skip);  
    }

    /// <summary>
    /// Finishes only once the number of reached targets equals the number of targets.
    /// </summary>
    private void CheckMinigameFinish(bool skip)
    {
        if (_reachedTargets.Count == targets.Length)
        {
            if (skip)
                OnMinigameSkip();
            else
                OnMinigameFinish();
        }
    }

    public override void OnMinigameSkip()
    {
        foreach (var target in targets)
        {
            // Run by the level manager: the skip hides this minigame, which would stop it.
            M.LM.StartCoroutine(OnReachTarget(target, true));
        }
        // StartCoroutine runs each coroutine up to its first wait, so every button is hidden and
        // every target is recorded before the base skip runs.
        base.OnMinigameSkip();
    }
}
