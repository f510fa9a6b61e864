/*
 * Attaches named objects to a master's Movement. Play finds the master by name and requires a
 * Movement on it. It then adds each found slave's transform to attachedTransforms and points the
 * slave's own Movement, if it has one, back at the master. A missing master or Movement is logged
 * and the event finishes at once.
 */
using UnityEngine;

public class TimelineEventATTACH : TimelineEvent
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

        // A slave that cannot be found is logged, and the remaining slaves are still processed.
        foreach (var item in _slaveNames)
        {
            var slave = GameObject.Find(item);

            if (slave == null)
            {
                M.DM.LogWarning("Could not find Game Object: " + item);
                Finish();
                continue;
            }

            masterMovement.attachedTransforms.Add(slave.transform);

            var slaveMovement = slave.GetComponent<Movement>();

            if (slaveMovement != null)
            {
                slaveMovement.masterMovement = masterMovement;
            }
        }

        Finish();
    }

    /// <summary>
    /// Skipping does the same work as playing, because Play finishes in the same frame.
    /// </summary>
    public override void Skip()
    {
        Play();
    }
}
