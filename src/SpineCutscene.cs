/*
 * Plays the skeleton's animation once on track 0 and finishes when it completes, hiding the
 * skeleton; with no skeleton it finishes at once like the base class.
 */
using Spine.Unity;
using UnityEngine;

public class SpineCutscene : Cutscene
{
    public SkeletonAnimation skeletonAnimation;

    public override void Play()
    {
        if(skeletonAnimation == null)
        {
            base.Play();
        }
        else
        {
            skeletonAnimation.gameObject.SetActive(true);
            // Loop is false, so Complete fires after the single playthrough.
            skeletonAnimation.AnimationState.SetAnimation(0, skeletonAnimation.AnimationName, false);
            skeletonAnimation.AnimationState.Complete += t => Finish();
        }
    }

    public override void Finish()
    {
        if (skeletonAnimation != null)
        {
            skeletonAnimation.gameObject.SetActive(false);
        }
        base.Finish();
    }
}
