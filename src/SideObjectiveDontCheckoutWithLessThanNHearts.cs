/// <summary>
/// Fails when a customer pays with fewer hearts than minimumHearts, for example 2 against a minimum
/// of 3. Init sets succeedAtTimelineEnd and subscribes to M.EM.CustomerPaid.
/// </summary>
public class SideObjectiveDontCheckoutWithLessThanNHearts : SideObjective
{
    public int minimumHearts;

    public override void Init()
    {
        base.Init();
        succeedAtTimelineEnd = true;
        M.EM.CustomerPaid += OnCustomerPaid;
    }

    private void OnCustomerPaid(Customer c)
    {
        if (c.Hearts >= minimumHearts)
        {
            return;
        }

        Complete(false);
    }

    public override void UnsubscribeFromEvents()
    {
        M.EM.CustomerPaid -= OnCustomerPaid;
    }
}
