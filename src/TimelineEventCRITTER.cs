/*
 * Passes the critter names and two flags to M.GM.CritterSetup and finishes at once. Play only adds
 * the base start steps before doing the same as Skip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimelineEventCRITTER : TimelineEvent
{
    static readonly string INSTANTSHOW_PARAMETER = "instantShow";
    static readonly string DONTHIDE_PARAMETER = "dontHide";
    private string[] _critterName;
    private bool _instantShow;
    private bool _dontHide;

    /// <summary>
    /// Each parameter equal to instantShow or dontHide sets its flag. Other strings are ignored,
    /// and a repeated one changes nothing.
    /// </summary>
    public void Init(string[] c, Queue<string> a)
    {
        _critterName = c;
        foreach (var param in a)
        {
            if (param == INSTANTSHOW_PARAMETER)
            {
                _instantShow = true;
            }
            if(param == DONTHIDE_PARAMETER)
            {
                _dontHide = true;
            }
        }
    }

    public override void Play()
    {
        base.Play();
        Skip();
    }

    public override void Skip()
    {
        M.GM.CritterSetup(_critterName, _instantShow, _dontHide);
        Finish();
    }
}
