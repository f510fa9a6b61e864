/*
 * Opens the story text popup with the stored text, or closes it when the text is empty; Skip calls
 * Play, so the result is the same either way.
 */
using UnityEngine;

public class TimelineEventTEXT : TimelineEvent
{
    string _text;
    string _place;

    public void Init(string place, string text)
    {
        _text = text;
        _place = place;
    }

    public override void Play()
    {
        base.Play();
        
        if (_text != "") {
            M.UI.storyTextPopup.Open(_text);
        }
        else
        {
            M.UI.storyTextPopup.Close();
        }

        Finish();
    }

    public override void Skip()
    {
        Play();
    }
}
