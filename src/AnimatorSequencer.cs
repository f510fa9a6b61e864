/*
 * Fires each Animator trigger in array order, waiting delay seconds before the first and after
 * each one, starting once when the component starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class AnimatorSequencer : MonoBehaviour
{
    public float delay = 0.25f;
    [System.Serializable]
    public struct AnimatorTrigger
    {
        public Animator animator;
        public string trigger;
    }
    public AnimatorTrigger[] animatorTriggers;
    void Start()
    {
        StartCoroutine(StartSequence());
    }
    IEnumerator StartSequence()
    {
        yield return new WaitForSeconds(delay);
        foreach (AnimatorTrigger animatorTrigger in animatorTriggers)
        {
            animatorTrigger.animator.SetTrigger(animatorTrigger.trigger);
            // The wait runs after every trigger, so three triggers at 0.25 s finish 1 s after
            // Start.
            yield return new WaitForSeconds(delay);
        }
    }
}
