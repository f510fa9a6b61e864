/*
 * Applies the named theme for the stored duration, or calls SetCurrentTheme when the name is
 * empty, and sets themeChanged; all of the work sits in the Skip override.
 */
using UnityEngine;

public class TimelineEventTHEME : TimelineEventDummy
{
    string _name;
    float _duration;

    public void Init(string name, float duration)
    {
        _name = name;
        _duration = duration;
    }

    public override void Skip()
    {
        if (_name != "")
        {
            M.TM.SetTheme(_name, _duration);
        }
        else
        {
            M.TM.SetCurrentTheme();
        }
        M.LM.themeChanged = true;
        base.Skip();
    }
}
