/*
 * Fails the side objective when an order from a listed customer completes unsuccessfully. Init
 * subscribes to M.EM.OrderComplete and sets succeedAtTimelineEnd. The handler is removed through
 * UnsubscribeFromEvents, which the base Complete and Clear call.
 */
using System.Collections.Generic;

public class DontFailOrderSideObjective : SideObjective
{
    public List<string> customerNames;

    public override void Init()
    {
        base.Init();
        M.EM.OrderComplete += OnOrderComplete;
        succeedAtTimelineEnd = true;
    }

    public void OnOrderComplete(Order o, bool status)
    {
        if (status)
        {
            return;
        }
        // An empty customerNames list matches every customer. Otherwise names match by prefix, so
        // "Bob" also matches a customer named "Bob2".
        if (customerNames.Count == 0)
        {
            Complete(false);
            return;
        }
        foreach (string s in customerNames)
        {
            if (o.customer.name.StartsWith(s))
            {
                Complete(false);
                return;
            }
        }
    }

    public override string GetObjectivesName { get { return "_dont_fail_order"; } }

    public override void UnsubscribeFromEvents()
    {
        M.EM.OrderComplete -= OnOrderComplete;
    }
}
