/*
 * Timeline step that asks the player whether to see the tutorial. Play finishes at once if the
 * profile already holds an answer, and answers no under autoplay. Otherwise it shows a question
 * bubble whose two answers call Finish(true) or Finish(false). Finish(bool) stores the answer. The
 * shared Finish hides the bubble and calls TutorialSkip with skipLines when the stored stop value
 * is false.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimelineEventTUTORIAL : TimelineEvent
{
    private Timeline timeline;
    private int skipLines;
    private Bubble _bubble;
    private BubbleSpeaker _bubbleSpeaker;
    private string _text;
    private Bubble.BubbleType _bubbleType = Bubble.BubbleType.TutorialQuestion;

    public void Init(string text, Timeline t, string linesToSkip, string bubbleSpeakerName)
    {
        timeline = t;
        // Input that cannot be parsed means no lines are skipped.
        if (!int.TryParse(linesToSkip, out skipLines))
        {
            skipLines = 0;
        }
        if (bubbleSpeakerName != "")
        {
            // The speaker argument is parsed into parameters: its name is looked up in the scene,
            // and a dtp key selects the question bubble without the tip.
            Dictionary<string, string> bubParams = C.GetTimelineParams(bubbleSpeakerName, "name");
            bubbleSpeakerName = bubParams["name"];
            GameObject speaker = GameObject.Find(bubbleSpeakerName);
            if (speaker != null)
            {
                _bubbleSpeaker = speaker.GetComponent<BubbleSpeaker>();
            }
            if (bubParams.ContainsKey("dtp"))
            {
                _bubbleType = Bubble.BubbleType.TutorialQuestionNoTip;
            }
        }
        _text = M.LANG[text];
    }

    public override void Play()
    {
        base.Play();
        bool stop;
        // isStopSet reports whether a choice is already stored; the stop value itself is not
        // needed here.
        bool isStopSet = M.PP.GetCurrentShowTutorial(out stop);
        if (isStopSet)
        {
            Finish();
            return;
        }

        if (M.DM.autoplay)
        {
            Finish(false);
            return;
        }

        // An empty text uses the generic question key; note _text is already translated, so only
        // the generic key is looked up here.
        string textToShow = _text == "" ? M.LANG["tutorial_if_show_question"] : _text;
        _bubble = M.UI.bubbleCanvas.ShowTutorialQuestion(textToShow,
            delegate {
                Finish(true);
            },
            delegate {
                Finish(false);
            },
            _bubbleSpeaker, _bubbleType
        );
    }

    public void Finish(bool value)
    {
        M.PP.SetCurrentShowTutorial(value);
        Finish();
    }

    public override void Finish()
    {
        if (_bubble != null)
        {
            _bubble.HideBubble();
        }

        bool stop;
        M.PP.GetCurrentShowTutorial(out stop);
        if (!stop)
        {
            timeline.TutorialSkip(skipLines);
        }
        base.Finish();
    }
}
