/*
 * Reverses an attachment. Play finds the master by name and requires its Movement. It then removes
 * each found slave's transform from attachedTransforms and clears masterMovement on the slave's
 * Movement. A missing master or Movement is logged and the event finishes at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimelineEventDETACH : TimelineEvent
{
    private string _masterName;
    private string[] _slaveNames;

    public void Init(string master, string[] slaves)
    {
        _masterName = master;
        _slaveNames = slaves;
    }

    public override void Play()
    {
        base.Play();

        var master = GameObject.Find(_masterName);
        if (master == null)
        {
            M.DM.LogWarning("Could not find Game Object: " + _masterName);
            Finish();
            return;
        }

        var masterMovement = master.GetComponent<Movement>();
        if (masterMovement == null)
        {
            M.DM.LogWarning("Could not find Movement Component in: " + _masterName);
            Finish();
            return;
        }

        // A slave that cannot be found is logged, and the loop moves on to the remaining slaves.
        foreach (var item in _slaveNames)
        {
            var slave = GameObject.Find(item);

            if (slave == null)
            {
                M.DM.LogWarning("Could not find Game Object: " + item);
                Finish();
                continue;
            }

            masterMovement.attachedTransforms.Remove(slave.transform);

            var slaveMovement = slave.GetComponent<Movement>();

            if (slaveMovement != null)
            {
                slaveMovement.masterMovement = null;
            }
        }

        Finish();
    }

    /// <summary>
    /// Skip runs the same detachment as Play.
    /// </summary>
    public override void Skip()
    {
        Play();
    }
}
