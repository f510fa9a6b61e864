/*
 * Shows or hides the in-game objective panel and finishes in the same frame; Skip repeats Play.
 * Non-empty text is written to the briefing body and the panel is opened, while empty text hides
 * the objective.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimelineEventOBJECTIVE : TimelineEvent
{
    private string _text;
    private Dictionary<string, string> _params = new Dictionary<string, string>();

    public void Init(string txt, string arg)
    {
        _text = txt;

        _params = C.GetTimelineParams(arg, "");
    }

    public override void Play()
    {
        base.Play();

        ObjectivesUI ingameBriefing = M.UI.gamePlayMenu.ingameBriefing;
        if (_text != "")
        {
            ingameBriefing.body.text = _text;

            ingameBriefing.ShowObjectives();
            ingameBriefing.Open(true);

            //Reset progress
            if (_params.ContainsKey("pgf"))
            {
                // pgf resets progress to 0 and selects a progress frame. A value that int.TryParse
                // rejects gives frame 0, so pgf:3 selects frame 3 and pgf:x selects frame 0.
                ingameBriefing.SetProgress(0);
                int frame;

                int.TryParse(_params["pgf"], out frame);

                ingameBriefing.HandleProgressFrame(frame);

                ingameBriefing.iconBackgroundNoProgress.SetActive(false);
            }
            else
            {
                // Without pgf, both the progress bar and its icon background are hidden.
                ingameBriefing.progressBar.gameObject.SetActive(false);
                ingameBriefing.iconBackgroundProgress.SetActive(false);
            }
        }
        else
        {
            ingameBriefing.HideObjective();
        }

        Finish();
    }

    public override void Skip()
    {
        Play();
    }
}
