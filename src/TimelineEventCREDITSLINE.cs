/*
 * Adds one line of translated text to the credits by instantiating M.UI.creditsLinePrefab under
 * the object tagged CreditsParent, then finishes.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimelineEventCREDITSLINE : TimelineEvent
{
    private string _text;

    public void Init(string text)
    {
        // The text is translated once at Init, so M.LANG is read before Play.
        _text = M.LANG[text];
    }

    /// <summary>
    /// Skip is inherited, so a skipped event adds no line.
    /// </summary>
    public override void Play()
    {
        base.Play();

        // With no prefab the event finishes without a log. A missing parent is logged, and the
        // event still finishes.
        if (M.UI.creditsLinePrefab == null)
        {
            Finish();
            return;
        }

        var parent = GameObject.FindGameObjectWithTag("CreditsParent");
        if (parent == null)
        {
            M.DM.LogWarning("Credits parent not found");
        }
        else
        {
            var textGo = GameObject.Instantiate(M.UI.creditsLinePrefab, parent.transform);

            var text = textGo.GetComponent<Text>();
            if (text != null)
            {
                text.text = _text;
            }
        }

        Finish();
    }
}
