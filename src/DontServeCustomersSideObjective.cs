/*
 * Fails the side objective as soon as an order from a listed customer is completed successfully.
 * Init subscribes to M.EM.OrderComplete and sets succeedAtTimelineEnd, and the base Complete
 * unsubscribes the handler.
 */
using System.Collections.Generic;

public class DontServeCustomersSideObjective : SideObjective
{
    public List<string> customerNames;

    public override void Init()
    {
        base.Init();
        M.EM.OrderComplete += OnOrderComplete;
        succeedAtTimelineEnd = true;
	}

    public void OnOrderComplete(Order o, bool success)
    {
        if (!success)
        {
            return;
        }
        // With no names listed, any served customer fails it. Otherwise a customer matches when
        // its name starts with one of the listed strings.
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

    public override string GetObjectivesName { get { return "_dont_serve_customers"; } }

    public override void UnsubscribeFromEvents()
    {
        M.EM.OrderComplete -= OnOrderComplete;
    }
}
