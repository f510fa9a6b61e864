/*
 * Plays a short shrink-and-return punch on objects through iTween. It is triggered by a direct
 * DoPulse call or by the event raised when an operative target is added, which Init subscribes to.
 * Each pulse cancels the object's previous pulse tween and resets the object to the scale first
 * recorded for it. It then waits a frame and starts a new named PunchScale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VFXManager : MonoBehaviour
{
    /// <summary>
    /// The scale each object had the first time it was pulsed, reused so that interrupted punches
    /// do not leave a drifted scale.
    /// </summary>
    private Dictionary<GameObject, Vector3> baseScales = new Dictionary<GameObject, Vector3>();

    #region Special namings
    public void Init()
    {
        M.EM.OperativeTargetAdded += OnAddOperativeTarget;
    }

    private void OnAddOperativeTarget(OperativeTarget ot, Operative op)
    {
        // Targets flagged forcePulseOnClick pulse as a whole. Otherwise each active child Item
        // without an ItemCooker pulses on its own.
        if (ot.forcePulseOnClick)
        {
            DoPulse(ot.gameObject,"");
            return;
        }

        foreach (Item item in ot.GetComponentsInChildren<Item>())
        {
            if (item != null && item.gameObject.activeSelf && item.GetComponent<ItemCooker>() == null)
            {
                DoPulse(item.gameObject,"");
            }
        }
    }
    #endregion

    public void DoPulse(GameObject go, string onCompleteMethodName = "", GameObject onCompleteTarget = null, float time = 1, float pulseX = -0.15f, float pulseY = -0.15f)
    {
        StartCoroutine(Pulse(go, onCompleteMethodName, onCompleteTarget, time, pulseX, pulseY));
    }

    IEnumerator Pulse(GameObject go, string onCompleteMethodName = "", GameObject onCompleteTarget = null, float time = 1, float pulseX = -0.15f, float pulseY = -0.15f)
    {
        // kind of hacky but we don't want this to start before others have completed...
        iTween.StopByName(go, C.ConcatStrings(go.name, "pulseTween"));
        Vector3 baseScale;
        if (!baseScales.TryGetValue(go, out baseScale))
        {
            baseScale = go.transform.localScale;
            baseScales[go] = baseScale;
        }
        go.transform.localScale = baseScale;
        yield return null;


        Hashtable pulseArgs = new Hashtable();
        // The default of -0.15 on x and y punches the scale inward and back over time seconds. z
        // is left unchanged.
        pulseArgs.Add("amount", new Vector3(pulseX, pulseY, 0f));
        pulseArgs.Add("time", time);
        // Uses the same name as the StopByName call, so the next pulse on this object can cancel
        // this one.
        pulseArgs.Add("name", C.ConcatStrings(go.name, "pulseTween"));
        pulseArgs.Add("target", go);
        // Callbacks are added only when given. An empty name or a null target leaves them out of
        // the tween arguments.
        if (onCompleteMethodName != "")
        {
            pulseArgs.Add("oncomplete", onCompleteMethodName);
        }
        if (onCompleteTarget != null)
        {
            pulseArgs.Add("oncompletetarget", onCompleteTarget);
        }
        iTween.PunchScale(go, pulseArgs);
    }

}
