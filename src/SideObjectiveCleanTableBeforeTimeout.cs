/*
 * Times how long a dirty table waits for an operative, using TimeoutSideObjective's timer. A
 * watched table turning dirty calls StartTimer, turning clean calls ResetTimer, and an operative
 * added to that table calls StopTimer.
 */
using System.Collections.Generic;

public class SideObjectiveCleanTableBeforeTimeout : TimeoutSideObjective
{
    public List<string> tableNames;

    private OperativeTarget _lastVisitedTarget;

    private string _currentTableName;

    public override void Init()
    {
        base.Init();
        M.EM.OrderTargetSetDirty += OnOrderTargetSetDirty;
        M.EM.OperativeTargetAdded += OnOperativeTargetAdded;
    }

    /// <summary>
    /// An empty tableNames list watches every table. Only the most recent dirty table is tracked,
    /// so a second table turning dirty calls StartTimer again and replaces _currentTableName.
    /// </summary>
    private void OnOrderTargetSetDirty(OrderTarget ot, bool isDirty)
    {
        if ((tableNames.Count == 0)
            || tableNames.Contains(ot.name))
        {
            if (isDirty)
            {
                _currentTableName = ot.name;
                StartTimer();
            }
            else
            {
                ResetTimer();
            }
        }
    }

    private void OnOperativeTargetAdded(OperativeTarget ot, Operative o)
    {
        if (ot.name == _currentTableName)
        {
            StopTimer();
        }
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.OrderTargetSetDirty -= OnOrderTargetSetDirty;
        M.EM.OperativeTargetAdded -= OnOperativeTargetAdded;
    }

}
