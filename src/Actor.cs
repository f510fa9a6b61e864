/*
 * Drives a Spine character. It keeps one skeleton asset per direction (S, E, N), plus sit, boat
 * and a default, and swaps between them. Flip is stored as the sign of localScale.x. Clips are
 * played from tagged strings: their dictionary's "animation" entry names the clip, and the "skl",
 * "flp", "skn", "slt", "atc" and "dlp" entries pick skeleton, flip, skin, slot attachment and
 * looping. A sorted list of attachment names redirects each clip lookup to suffixed variants. Init
 * must run before playback, because it finds the SkeletonAnimation and hooks the Start event.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;

public class Actor : MonoBehaviour
{
    /// <summary>
    /// Default, and any value outside the named ones, maps to defaultSkeleton in
    /// GetSkeletonDataAsset and SetSkeleton.
    /// </summary>
    public enum SkeletonType
    {
        S = 0,
        E = 1,
        N = 2,
        Sit = 3,
        Boat = 4,
        Default = 5,
    }

    [SerializeField]
    Spine.Unity.SkeletonDataAsset defaultSkeleton;

    [SerializeField]
    Spine.Unity.SkeletonDataAsset skeletonS, skeletonN, skeletonE, skeletonSit, skeletonBoat;

    public Spine.Unity.SkeletonAnimation skeletonAnimation;
    /// <summary>
    /// Holds the asset currently loaded. GetCurrentSkeletonType and the change check in SetSkeleton
    /// compare against it, so it must be updated on every swap.
    /// </summary>
    private Spine.Unity.SkeletonDataAsset skeletonDataAsset;
    private List<Spine.Animation> animations = new List<Spine.Animation>();

    /// <summary>
    /// Skeleton type at the last clip PlayAnimation accepted. A different current type forces a
    /// restart even when the clip name is unchanged.
    /// </summary>
    private SkeletonType _previousSkeletonType;

    /// <summary>
    /// Name of the last clip that could not be found. PlaySpineSequence clears it whenever a lookup
    /// succeeds.
    /// </summary>
    public string missingAnimation;

    /* Sit Legs */
    public SpriteRenderer sitLegs;
    public bool resetFlag = false;
    /// <summary>
    /// True only while the Sit skeleton is loaded or after EnableSitLegs. SetSkeleton copies it
    /// into sitLegs.enabled.
    /// </summary>
    private bool _sitting;

    /* Attachments */
    private string[] animationAttachments = { };


    private SpeechVisualizer _speechVisualizer;


    /// <summary>
    /// Order matters: SetSkeleton loads the default asset before its animations are read. The Start
    /// handler is removed before it is added, so repeated Init calls leave one subscription. A
    /// missing data asset logs an error and returns before the ambient clip plays.
    /// </summary>
    public void Init()
    {

        // Sanity check, make sure they've not saved any mistakes.
        M.LM.ActorNamesValidate(this);

        _speechVisualizer = GetComponent<SpeechVisualizer>();

        if (skeletonAnimation == null) skeletonAnimation = GetComponent<SkeletonAnimation>();

        if (skeletonAnimation != null)
        {
            SetSkeleton(SkeletonType.Default, false);
            skeletonDataAsset = skeletonAnimation.SkeletonDataAsset;

            if (skeletonDataAsset == null)
            {
                M.DM.LogError("Actor: " + name + " has no Skeleton Data Asset assigned");
                return;
            }

            foreach (var anim in skeletonDataAsset.GetSkeletonData(true).Animations)
                animations.Add(anim);
            
            skeletonAnimation.ClearState();
            skeletonAnimation.AnimationState.Start -= HandleAnimationStart;
            skeletonAnimation.AnimationState.Start += HandleAnimationStart;
        }

        if (sitLegs != null) sitLegs.enabled = false;
        
        ClipSet clipSet = GetComponent<ClipSet>();
        if (clipSet != null) clipSet.Init();

        PlayAnimation("ambient", false);
    }


    public void SetAnimationAttachment(string attachment)
    {

        // Prepends the name, then sorts the whole array. A name already present is added again;
        // only ToggleAnimationAttachment checks for it first.
        string[] newAnimationAttachments = new string[animationAttachments.Length + 1];
        newAnimationAttachments[0] = attachment;

        for (int i = 1; i < newAnimationAttachments.Length; i++)
            newAnimationAttachments[i] = animationAttachments[i - 1];

        animationAttachments = newAnimationAttachments;
        System.Array.Sort(animationAttachments);
    }


    /// <summary>
    /// Drops every copy of the name and keeps the remaining order, so the array stays sorted.
    /// </summary>
    public void ResetAnimationAttachment(string attachment)
    {

        if (animationAttachments == null)
            return;

        List<string> newAnimationAttachments = new List<string>();

        for (int i = 0; i < animationAttachments.Length; i++)
            if (animationAttachments[i] != attachment)
                newAnimationAttachments.Add(animationAttachments[i]);

        animationAttachments = newAnimationAttachments.ToArray();
    }


    /// <summary>
    /// Removes the name if present, otherwise adds it. Example: with {"hat"}, toggling "hat" yields
    /// {}, and toggling "cup" yields {"cup","hat"}.
    /// </summary>
    public void ToggleAnimationAttachment(string attachment)
    {

        if (animationAttachments != null)
        {
            for (int i = 0; i < animationAttachments.Length; i++)
            {
                if (animationAttachments[i] == attachment)
                {
                    ResetAnimationAttachment(attachment);
                    return;
                }
            }
        }

        SetAnimationAttachment(attachment);
    }


    /// <summary>
    /// Pure lookup with no side effects; an unassigned field returns null.
    /// </summary>
    public SkeletonDataAsset GetSkeletonDataAsset(SkeletonType skelType)
    {


        var skel = default(SkeletonDataAsset);

        switch (skelType)
        {
            case SkeletonType.N: skel = skeletonN; break;
            case SkeletonType.S: skel = skeletonS; break;
            case SkeletonType.E: skel = skeletonE; break;
            case SkeletonType.Boat: skel = skeletonBoat; break;
            case SkeletonType.Sit: skel = skeletonSit; break;
            default: skel = defaultSkeleton; break;
        }

        return skel;
    }


    /* Timeline functions */

    public void SetSkeleton(string skeletonName, bool flip = false)
    {
        // Matching is case-insensitive. "w" reuses the E asset and forces flip on whatever the
        // argument says; any unknown name falls back to Default. Example: ("W", false) calls
        // SetSkeleton(E, true).
        switch (skeletonName.ToLower())
        {
            case "n":
                SetSkeleton(SkeletonType.N, flip);
                return;
            case "e":
                SetSkeleton(SkeletonType.E, flip);
                return;
            case "s":
                SetSkeleton(SkeletonType.S, flip);
                return;
            case "w":
                SetSkeleton(SkeletonType.E, true);
                return;
            case "sit":
                SetSkeleton(SkeletonType.Sit, flip);
                return;
            case "boat":
                SetSkeleton(SkeletonType.Boat, flip);
                return;
            default:
                SetSkeleton(SkeletonType.Default, flip);
                break;
        }
    }


    public void SetSkeleton(SkeletonType skel, bool flip)
    {
        // Flip has no field of its own: it is read from, and written to, the sign of localScale.x.
        var currentlyFlip = transform.localScale.x < 0;

        // Nothing to do when type and flip already match; this also skips the sitLegs update
        // below.
        if (skel == GetCurrentSkeletonType() && flip == currentlyFlip)
        {
            return;
        }

        var newSkeleton = default(SkeletonDataAsset);
        // Cleared before the switch so that only the Sit case leaves the legs enabled.
        _sitting = false;
        switch (skel)
        {
            case SkeletonType.N:
                newSkeleton = skeletonN;
                break;
            case SkeletonType.E:
                newSkeleton = skeletonE;
                if (!flip) break;
              
                break;
            case SkeletonType.S:
                newSkeleton = skeletonS;
                break;
            case SkeletonType.Sit:
                newSkeleton = skeletonSit;
                _sitting = true;
                break;
            case SkeletonType.Boat:
                newSkeleton = skeletonBoat;
                break;
            default:
                newSkeleton = defaultSkeleton;
                break;
        }

        // Compares the asset itself, not the type, so two types sharing one asset cause a swap
        // only when the flip differs.
        var change = newSkeleton != skeletonDataAsset || !(currentlyFlip == flip);

        // The legs are updated even when no swap follows.
        if (sitLegs != null) sitLegs.enabled = _sitting;
        if (!change) return;

        skeletonDataAsset = newSkeleton;

        skeletonAnimation.skeletonDataAsset = skeletonDataAsset;

        var localScale = transform.localScale;

        // Keeps the scale magnitude and sets only its sign, e.g. x = 1.5 with flip gives -1.5.
        transform.localScale = new Vector3(Mathf.Abs(localScale.x) * (flip ? -1 : 1), localScale.y, localScale.z);

        // Initialize(true) rebuilds the skeleton and its AnimationState, dropping the old Start
        // subscription and any queued clips. That is why the handler is re-added and Update(0)
        // poses the new skeleton at once.
        skeletonAnimation.Initialize(true);
        skeletonAnimation.AnimationState.Start += HandleAnimationStart;
        skeletonAnimation.Update(0);
    }

    private void SetSkin(string skinName)
    {
        if (skeletonAnimation == null || skeletonAnimation.skeletonDataAsset == null) return;

        // Falls back to the "default" skin when the named skin is absent from the current data, so
        // a wrong name still replaces the previous skin.
        if (skeletonAnimation.skeletonDataAsset.GetSkeletonData(true).FindSkin(skinName) != null)
        {
            skeletonAnimation.skeleton.SetSkin(skinName);

        } else
        {
            skeletonAnimation.skeleton.SetSkin("default");

        }
    }

    /// <summary>
    /// Checks run in the order N, E, S, Sit, Boat, so if two fields hold the same asset the later
    /// type wins. An asset matching none reports Default.
    /// </summary>
    public SkeletonType GetCurrentSkeletonType()
    {
        var skelType = SkeletonType.Default;

        var currentAsset = skeletonDataAsset;

        if (currentAsset == skeletonN)
            skelType = SkeletonType.N;

        if (currentAsset == skeletonE)
            skelType = SkeletonType.E;

        if (currentAsset == skeletonS)
            skelType = SkeletonType.S;

        if (currentAsset == skeletonSit)
            skelType = SkeletonType.Sit;

        if (currentAsset == skeletonBoat)
            skelType = SkeletonType.Boat;

        return skelType;
    }

    public void PlayAnimation(SkeletonType skelType, string animationString,
        bool loop, bool flipSkeleton = false, float timescale = 1f, bool forceAnimation = false)
    {
        // An "skl" entry in the string overrides skelType and flipSkeleton, and the mere presence
        // of "flp" sets flip. The second overload reads the same entries again; its repeat
        // SetSkeleton call finds nothing to change.
        Dictionary<string, string> animationParams = C.GetTimelineParams(animationString, "animation");
        
        if (animationParams.ContainsKey("skl"))
        {
            bool flip = animationParams.ContainsKey("flp");
            SetSkeleton(animationParams["skl"], flip);
        }
        else
        {
            SetSkeleton(skelType, flipSkeleton);
        }
        PlayAnimation(animationString, loop, flipSkeleton, timescale, forceAnimation);
    }

    public void PlayAnimation(string animationString, bool loop,
        bool flipSkeleton = false, float timescale = 1f, bool forceAnimation = false)
    {

        // Without a SkeletonAnimation nothing plays, which also covers Init on a non-Spine actor.
        if (skeletonAnimation == null)
            return;

        Dictionary<string, string> animationParams = C.GetTimelineParams(animationString, "animation");

        if (animationParams.ContainsKey("skl"))
        {
            bool flip = animationParams.ContainsKey("flp");
            SetSkeleton(animationParams["skl"], flip);

        }

        string animationName = animationParams["animation"];

        // The lookup resolves attachment variants, so animationName becomes the variant's real
        // name before it is compared with the playing clip.
        Spine.Animation anim = GetAnimation(animationName);
        if (anim != null)
        {
            animationName = anim.Name;
        }

        // The skin is applied before the change check, so it takes effect even when the clip does
        // not restart.
        if (animationParams.ContainsKey("skn"))
        {
            SetSkin(animationParams["skn"]);

        }

        bool animationHasChanged = animationName != skeletonAnimation.AnimationName;

        bool skeletonTypeHasChanged = GetCurrentSkeletonType() != _previousSkeletonType;

        // The same clip on the same skeleton type keeps running unless forceAnimation is set; e.g.
        // calling Idle twice does not restart "ambient".
        if (!(animationHasChanged || skeletonTypeHasChanged) && !forceAnimation) return;

        skeletonAnimation.Skeleton.SetToSetupPose();
        // Recorded before the lookup can fail, so a missing clip still consumes the skeleton-type
        // change.
        _previousSkeletonType = GetCurrentSkeletonType();

        if (anim == null)
        {
            // Attempt to drop the suffix in order to find the base animation.
            string baseAnimationName = animationName.Split('_')[0];
            // Only the text before the first underscore is kept: "walk_fast_left" retries as
            // "walk", which may again pick up attachment variants.
            anim = GetAnimation(baseAnimationName);
        }

        // Still missing: the name is recorded and reported, and track 0 is left unchanged.
        if (anim == null)
        {
            missingAnimation = animationName;
            M.EM.OnAnimationMissing(this, animationName);
            M.DM.Log("Missing animation - " + gameObject.name + ": " + missingAnimation);
            return;
        }

        // The attachment from the string goes first, then the stored list. Both run after the
        // setup-pose reset above, which would otherwise undo them.
        SetAttachemntsFromParams(animationParams);
        SetAttachments();

        skeletonAnimation.AnimationState.SetAnimation(0, anim, loop);

        var currentAnim = skeletonAnimation.AnimationState.GetCurrent(0);
        currentAnim.Loop = loop;
        currentAnim.TimeScale = timescale;
        // A zero mix duration makes the switch instant with no crossfade from the previous clip;
        // Update(0) applies the first frame now.
        currentAnim.MixDuration = 0;
        skeletonAnimation.Update(0);


    }

    /// <summary>
    /// Requires a clip on track 0, since GetCurrent returns null when the track is empty.
    /// </summary>
    public void SetCurrentAnimationTimescale(float timescale)
    {
        var currentAnim = skeletonAnimation.AnimationState.GetCurrent(0);
        currentAnim.TimeScale = timescale;
    }

    /// <summary>
    /// An Animator takes precedence over a SkeletonAnimation when both exist; duration stays 0 on
    /// the Animator path.
    /// </summary>
    public void PlaySequence(Queue<string> animationNames, out float duration, bool loopLastAnimation)
    {
        duration = 0;

        if (GetComponent<Animator>() != null)
        {
            PlayUnitySequence(animationNames, out duration, loopLastAnimation);
        }

        else if (GetComponent<SkeletonAnimation>() != null)
        {
            PlaySpineSequence(animationNames, out duration, loopLastAnimation);
        }

        else
        {
            M.DM.LogWarning("Actor " + this.name + " has neither Animator nor SkeletonAnimation component");
        }
    }

    /// <summary>
    /// Consumes the caller's queue. The first entry replaces track 0 and the rest are appended with
    /// zero delay. Duration is the sum of their lengths, e.g. 1.2 s then 0.8 s gives 2.0; a looping
    /// last clip is still counted once.
    /// </summary>
    private void PlaySpineSequence(Queue<string> animationNames, out float duration, bool loopLastAnimation)
    {

        duration = 0f;
        var count = 0;

        skeletonAnimation.Skeleton.SetToSetupPose();

        while (animationNames.Count > 0)
        {
            var animationParams = C.GetTimelineParams(animationNames.Dequeue(), "animation");

            var animationName = animationParams["animation"];
            // Only the first entry sets the skeleton: a swap rebuilds the AnimationState, which
            // would drop the clips already queued while their durations still count.
            if (count == 0 && animationParams.ContainsKey("skl"))
            {
                var flip = animationParams.ContainsKey("flp");
                SetSkeleton(animationParams["skl"], flip);
            }

            else if (count == 0)
            {
                // A first entry without "skl" resets to the Default skeleton.
                SetSkeleton(SkeletonType.Default, false);
            }

            // A skin is set as soon as its entry is read, so with several "skn" entries the last
            // one shows for the whole sequence.
            if (animationParams.ContainsKey("skn"))
            {
                SetSkin(animationParams["skn"]);

            }

            var anim = GetAnimation(animationName);
            // A missing clip is replaced by "ambient" so the sequence and its timing go on, and
            // the ambient length counts towards duration.
            if (anim == null)
            {
                anim = GetAnimation("ambient");
                missingAnimation = animationName;
                M.EM.OnAnimationMissing(this, animationName);
                M.DM.Log("Missing animation - " + gameObject.name + ": " + missingAnimation);
            }
            else
            {
                missingAnimation = null;
            }

            // Only the final entry may loop, and only when loopLastAnimation is set and the entry
            // has no "dlp" key.
            var shouldLoop = !animationParams.ContainsKey("dlp") && loopLastAnimation && animationNames.Count == 0;

            if (count == 0)
            {
                // Attachment entries are honoured only on the first item, before its clip starts.
                SetAttachemntsFromParams(animationParams);
                SetAttachments();

                skeletonAnimation.AnimationState.SetAnimation(0, anim, shouldLoop);
                skeletonAnimation.Update(0);

            }
            else
                skeletonAnimation.AnimationState.AddAnimation(0, anim, shouldLoop, 0);


            duration += anim.Duration;
            count++;
        }
    }

    /// <summary>
    /// Clips cannot be queued on this path: the queue is drained and only the last name is fired as
    /// a trigger, e.g. ["a","b","c"] triggers "c". Duration stays 0.
    /// </summary>
    private void PlayUnitySequence(Queue<string> animationNames, out float duration, bool loopLastAnimation)
    {

        duration = 0;
        var animator = GetComponent<Animator>();
        if (animator == null)
        {
            return;
        }
        string nextAnimation = "";

        while (animationNames.Count > 0)
        {
            nextAnimation = animationNames.Dequeue();
        }
        if (nextAnimation != null)
        {
            animator.SetTrigger(nextAnimation);
            M.AM.OnPlayAnimationSoundDelegate(nextAnimation, this.gameObject);
        }
    }

    public void OnAnimationStarted(TrackEntry trackEntry, string animationName = "")
    {
        M.EM.OnAnimationStarted(this, trackEntry);
    }

    /// <summary>
    /// Registered on the AnimationState by Init, SetSkeleton and SetAttachemntsFromParams, and
    /// forwards every Spine Start event.
    /// </summary>
    private void HandleAnimationStart(TrackEntry TE)
    {
        OnAnimationStarted(TE, TE.Animation.Name);
    }

    public void OnAnimationEnded(TrackEntry trackEntry, string animationName = "")
    {
        M.EM.OnAnimationEnded(this, trackEntry);
    }


    /// <summary>
    /// Returns to the unflipped Default skeleton and empties all tracks.
    /// </summary>
    public void ClearAnimation()
    {
        if (skeletonAnimation != null)
        {
            SetSkeleton(SkeletonType.Default, false);
            skeletonAnimation.ClearState();
        }
    }

    /// <summary>
    /// W reuses the E skeleton, mirrored; any other unlisted direction falls back to S.
    /// </summary>
    public SkeletonType DirectionToSkeletonType(Node.Dir direction, out bool flip)
    {

        flip = false;
        switch (direction)
        {
            case Node.Dir.N:
                return SkeletonType.N;
            case Node.Dir.E:
                return SkeletonType.E;
            case Node.Dir.S:
                return SkeletonType.S;
            case Node.Dir.W:
                flip = true;
                return SkeletonType.E;
            default:
                return SkeletonType.S;
        }
    }

    public void Idle()
    {
        PlayAnimation(SkeletonType.Default, "ambient", true);
    }

    /// <summary>
    /// Uses the same attachment-aware lookup as playback, so it reports the variant's length, or 0
    /// when no clip matches.
    /// </summary>
    public float GetAnimationDuration(string animationName)
    {
        Spine.Animation anim = GetAnimation(animationName);
        if (anim != null)
        {
            return anim.Duration;
        }
        else
            return 0;

    }

    private Spine.Animation GetAnimation(string animationName)
    {
        // Names must match exactly, case included. Each attachment, in sorted order, is tried as a
        // suffix on the name found so far, so suffixes chain. With {"cup","hat"} and "walk",
        // "walk_cup" is tried; if it exists "walk_cup_hat" comes next, otherwise "walk_hat".
        Spine.Animation anim = skeletonAnimation.skeletonDataAsset.GetSkeletonData(true).Animations.Find(a => a.Name == animationName);

        if (anim != null)
        {
            foreach (var attachment in animationAttachments)
            {

                string newAnimationName = anim.Name + "_" + attachment;

                Spine.Animation newAnim = skeletonAnimation.skeletonDataAsset.GetSkeletonData(true).Animations.Find(a => a.Name == newAnimationName);

                if (newAnim != null)
                {
                    anim = newAnim;

                }
            }

        }
        return anim;


    }





    public string GetCurrentAnimationName()
    {
        return skeletonAnimation.AnimationName;
    }


    private void SetAttachemntsFromParams(Dictionary<string, string> animationParams)
    {

        try
        {

            // "slt" with "atc" puts that attachment on that slot, plus the "_outline" pair when
            // both exist; e.g. slt=hand, atc=cup also sets hand_outline to cup_outline. "slt"
            // alone rebuilds the skeleton, so the Start handler is re-added.
            if (animationParams.ContainsKey("slt"))
            {
                if (animationParams.ContainsKey("atc"))
                {


                    skeletonAnimation.skeleton.SetAttachment(animationParams["slt"], animationParams["atc"]);

                    if (skeletonAnimation.skeleton.GetAttachment(animationParams["slt"] + "_outline", animationParams["atc"] + "_outline") != null)
                    {
                        skeletonAnimation.skeleton.SetAttachment(
                            animationParams["slt"] + "_outline", animationParams["atc"] + "_outline");
                    }

                }
                else
                {
                    skeletonAnimation.Initialize(true);
                    skeletonAnimation.AnimationState.Start += HandleAnimationStart;
                }
            }

        }
        catch (System.Exception ex)
        {
            // Any exception here is logged and swallowed, so playback carries on.
            M.DM.LogTimelineWarning(ex.Message);
        }


    }

    private void SetAttachments()
    {
        // Each stored name serves as both slot and attachment name. Slots lacking that attachment
        // are skipped, as are missing outline pairs.
        foreach (var attachment in animationAttachments)
        {
            if (skeletonAnimation.Skeleton.GetAttachment(attachment, attachment) != null)
                skeletonAnimation.Skeleton.SetAttachment(attachment, attachment);

            if (skeletonAnimation.Skeleton.GetAttachment(attachment + "_outline", attachment + "_outline") != null)
                skeletonAnimation.Skeleton.SetAttachment(attachment + "_outline", attachment + "_outline");
        }
    }

    /// <summary>
    /// Moves the legs to the seat's depth, keeping x and y. It does not enable the renderer;
    /// SetSkeleton does that from _sitting.
    /// </summary>
    public void EnableSitLegs(Vector3 seatPosition)
    {
        if (sitLegs != null)
        {
            _sitting = true;
            var sitLegPos = sitLegs.transform.position;
            sitLegs.transform.position = new Vector3(sitLegPos.x, sitLegPos.y, seatPosition.z);
        }
    }

    /// <summary>
    /// Returns null when the actor has no SpeechVisualizer.
    /// </summary>
    public Sprite GetSpeechVisualsSprite(string speechVisualsName)
    {
        if (_speechVisualizer == null)
            return null;

        return _speechVisualizer.GetSpeechVisualSprite(speechVisualsName);
    }
}
