/*
 * Plays a sound named in the timeline, using a clip looked up from the level's ClipSet. An "amb"
 * parameter puts the clip on the ambient source and "stp" stops the ambient source; otherwise the
 * clip plays once through PlaySound. Skip stops whichever source that mode uses.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimelineEventSOUND : TimelineEvent
{
    AudioClip _clip;
    bool _ambient;
    bool _stop;

    public void Init(string soundName)
    {
        // Without a level object nothing is set, so the clip stays null and both flags stay false.
        if (M.MM.levelObject != null)
        {
            ClipSet clipSet = M.MM.levelObject.GetComponentInChildren<ClipSet>();

            Dictionary<string, string> soundParams = C.GetTimelineParams(soundName, "name");
            soundName = soundParams["name"];
            _ambient = soundParams.ContainsKey("amb");
            _stop = soundParams.ContainsKey("stp");

            if (clipSet != null)
            {
                _clip = clipSet.GetAudio(soundName, "");
            }
        }
    }

    public override void Play()
    {
        base.Play();

        // When both "amb" and "stp" are given, "amb" wins.
        if (_ambient)
        {
            M.AM.ambient.clip = _clip;
            M.AM.ambient.Play();
        }
        else if (_stop)
        {
            M.AM.ambient.Stop();
        }
        else
        {
            M.AM.PlaySound(_clip);
        }

        Finish();
    }

    public override void Skip()
    {
        if (_ambient || _stop)
        {
            M.AM.ambient.Stop();
        }
        else
        {
            M.AM.sound.Stop();
        }
        base.Skip();
    }
}
